// Stands in for the Armature DI container's BuildMethodArgumentsInDirectOrder action; the Builder carries out this step itself.
namespace BeatyBit.Armature.Core
{
  public class BuildMethodArgumentsInDirectOrder : IBuildAction
  {
    public void Process(IBuildSession buildSession) { }
    public void PostProcess(IBuildSession buildSession) { }
  }
}
