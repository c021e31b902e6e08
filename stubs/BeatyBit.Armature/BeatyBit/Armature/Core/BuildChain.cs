// Stands in for the Armature DI container's build stack: the unit being built.
namespace BeatyBit.Armature.Core
{
  public sealed record BuildChain(UnitId TargetUnit);
}
