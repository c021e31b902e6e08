// Stands in for the Armature DI container's unit pattern: tells which build unit a rule applies to.
namespace BeatyBit.Armature.Core
{
  public interface IUnitPattern
  {
  }
}
