// Stands in for the IDE's layers of editor highlighters: a higher layer is drawn over a lower one.

namespace JetBrains.TextControl.DocumentMarkup;

public static class HighlighterLayer
{
  public const int DEFAULT = 0;

  public const int WARNING = 2000;

  public const int ERROR = 3000;
}
