// Stands in for the IDE's source of a highlighter's tooltip, asked when the tooltip is shown.
using JetBrains.UI.RichText;

namespace JetBrains.TextControl.DocumentMarkup;

public interface IHighlighterTooltipProvider
{
  RichTextBlock? TryGetTooltip(IHighlighter highlighter, HighlighterTooltipKind where);
}
