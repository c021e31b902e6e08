// Stands in for the Armature DI container's unit id: what is built (a type, a constructor, a parameter) and its tag.
namespace BeatyBit.Armature.Core
{
  public readonly record struct UnitId(object Kind, object Tag);
}
