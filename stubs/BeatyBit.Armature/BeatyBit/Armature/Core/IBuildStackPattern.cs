// Stands in for the Armature DI container's build stack pattern: a rule that matches the units being built.
namespace BeatyBit.Armature.Core
{
  public interface IBuildStackPattern
  {
  }
}
