// Stands in for the Armature DI container's IsParameterInfo unit pattern.
namespace BeatyBit.Armature.Core
{
  public class IsParameterInfo : IUnitPattern
  {
  }
}
