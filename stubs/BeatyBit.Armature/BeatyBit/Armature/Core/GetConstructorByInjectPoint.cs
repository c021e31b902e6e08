// Stands in for the Armature DI container's GetConstructorByInjectPoint action; the Builder carries out this step itself.
namespace BeatyBit.Armature.Core
{
  public class GetConstructorByInjectPoint : IBuildAction
  {
    public void Process(IBuildSession buildSession) { }
    public void PostProcess(IBuildSession buildSession) { }
  }
}
