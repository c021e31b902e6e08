// Stands in for the IDE's highlighter placed in an editor.
using JetBrains.UI.RichText;

namespace JetBrains.TextControl.DocumentMarkup;

public interface IHighlighter
{
  RichTextBlock TryGetTooltip(HighlighterTooltipKind where);

  bool HasTooltip(HighlighterTooltipKind where);

  IGutterMarkType GutterMarkType { get; }
}
