// Stands in for the Armature DI container's build action contract.
namespace BeatyBit.Armature.Core
{
  public interface IBuildAction
  {
    void Process(IBuildSession buildSession);
    void PostProcess(IBuildSession buildSession);
  }
}
