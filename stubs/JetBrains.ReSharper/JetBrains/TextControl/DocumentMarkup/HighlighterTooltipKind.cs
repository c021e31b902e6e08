// Stands in for the IDE's places where a highlighter's tooltip shows.

namespace JetBrains.TextControl.DocumentMarkup;

public enum HighlighterTooltipKind
{
  TRIGGER_POINT
}
