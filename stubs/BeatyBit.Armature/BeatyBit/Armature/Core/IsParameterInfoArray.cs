// Stands in for the Armature DI container's IsParameterInfoArray unit pattern.
namespace BeatyBit.Armature.Core
{
  public class IsParameterInfoArray : IUnitPattern
  {
  }
}
