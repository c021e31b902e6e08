// Stand-in for the platform's shared boxed booleans.
namespace JetBrains.Util
{
  public static class BooleanBoxes
  {
    public static readonly object True = true;
    public static readonly object False = false;
  }
}
