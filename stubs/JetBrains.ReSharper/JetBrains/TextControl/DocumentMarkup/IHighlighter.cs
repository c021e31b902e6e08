// Stands in for the IDE's highlighter placed in an editor.
using JetBrains.UI.RichText;
using JetBrains.Util;

namespace JetBrains.TextControl.DocumentMarkup;

public interface IHighlighter
{
  RichTextBlock TryGetTooltip(HighlighterTooltipKind where);

  bool HasTooltip(HighlighterTooltipKind where);

  IGutterMarkType GutterMarkType { get; }

  TextRange Range { get; }

  /// <summary>What the highlighter's owner put on it: for an analysis highlighter, its highlighting.</summary>
  object UserData { get; }

  /// <summary>The key it was registered under; highlighters made outside a markup have none.</summary>
  string Key => string.Empty;

  /// <summary>The document it is placed in; null for one made outside a markup.</summary>
  DocumentModel.IDocument Document => null!;

  /// <summary>Valid while its range still lies in its document's text.</summary>
  bool IsValid => Document == null || Range.IsValid && Range.EndOffset <= DocumentModel.DocumentTextEx.GetText(Document).Length;
}
