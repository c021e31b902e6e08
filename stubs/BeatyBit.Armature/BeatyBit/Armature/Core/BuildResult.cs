// Stands in for the Armature DI container's build result: the built value, if any.
namespace BeatyBit.Armature.Core
{
  public readonly record struct BuildResult(bool HasValue, object Value);
}
