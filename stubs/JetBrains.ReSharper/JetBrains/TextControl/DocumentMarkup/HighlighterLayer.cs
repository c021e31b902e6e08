// Stands in for the IDE's layers of editor highlighters: a higher layer is drawn over a lower one.

namespace JetBrains.TextControl.DocumentMarkup;

public enum HighlighterLayer
{
  DEFAULT = 0,
  WARNING = 2000,
  ERROR = 3000,
  CARET = 4000
}
