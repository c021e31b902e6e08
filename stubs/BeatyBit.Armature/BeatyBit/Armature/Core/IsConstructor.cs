// Stands in for the Armature DI container's IsConstructor unit pattern.
namespace BeatyBit.Armature.Core
{
  public class IsConstructor : IUnitPattern
  {
  }
}
