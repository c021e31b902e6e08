// Stands in for the memory profiler's controller of a profiling session, activated for the session's lifetime.
using JetBrains.Common.Util.DataPipes;
using JetBrains.Lifetimes;

namespace JetBrains.dotMemory.StandaloneComponents.Backend.Pipeline
{
  public interface IProfilingSessionController
  {
    void Activate(Lifetime lifetime);
  }

  public static class ProfilingSessionControllerEx
  {
    /// <summary>Activates the session's controller, and each later one, while the lifetime lives.</summary>
    public static void Activate(this IDataProvider<IProfilingSessionController> controller, Lifetime lifetime) =>
      controller.Subscribe(lifetime, c => c?.Activate(lifetime));
  }
}
