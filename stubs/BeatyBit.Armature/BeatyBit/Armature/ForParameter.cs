// Stands in for the Armature DI container's ForParameter: picks constructor parameters by type or inject point.
using System.Reflection;

namespace BeatyBit.Armature
{
  public static class ForParameter
  {
    public static ArgumentTuner OfType<T>() => new ArgumentTuner(p => p.ParameterType == typeof(T));

    public static ArgumentTuner WithInjectPoint(object injectionPointId) =>
      new ArgumentTuner(p => Equals(p.GetCustomAttribute<InjectAttribute>()?.InjectionPointId, injectionPointId));
  }
}
