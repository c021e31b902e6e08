// Stands in for the IDE's ways an editor highlighter is drawn.

namespace JetBrains.TextControl.DocumentMarkup;

public enum EffectType
{
  DOTTED_LINE,
  GUTTER_MARK,
  NONE,
  RECTANGLE
}
