// Stands in for the IDE's order of highlighter groups in its colour settings.

namespace JetBrains.TextControl.DocumentMarkup;

public enum HighlighterGroupPriority
{
  COMA_MARKER_GROUP,
  NORMAL_ATTRIBUTE
}
