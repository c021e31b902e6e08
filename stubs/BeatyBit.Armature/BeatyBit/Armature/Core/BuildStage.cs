// Stands in for the Armature DI container's build stages.
namespace BeatyBit.Armature.Core
{
  public static class BuildStage
  {
    public static readonly object Cache = "Cache";
    public static readonly object Initialize = "Initialize";
    public static readonly object Create = "Create";
  }
}
