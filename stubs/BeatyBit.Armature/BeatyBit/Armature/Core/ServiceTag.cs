// Stands in for the Armature DI container's service tag: marks the units the container builds for itself.
namespace BeatyBit.Armature.Core
{
  public sealed class ServiceTag
  {
  }
}
