// Stands in for the platform's colour-scheme aspects of icon themes.
namespace JetBrains.Util.Icons;

public static class GenericIconThemeAspect
{
  public static readonly IconThemeAspect Gray = new("Generic", 1, "Gray");

  public static readonly IconThemeAspect GrayDark = new("Generic", 1, "GrayDark");
}
