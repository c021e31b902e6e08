// Stands in for the platform's checked cast of an object to a type (null stays null).
namespace JetBrains.Util
{
  public static class CastToEx
  {
    public static T CastTo<T>(this object value) => (T) value;
  }
}
