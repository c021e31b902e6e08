// Stands in for the IDE's highlighter placed in a document's markup: its key, range, style id, tooltip source and the data it carries.
using JetBrains.UI.RichText;
using JetBrains.Util;

namespace JetBrains.TextControl.DocumentMarkup;

public sealed class Highlighter : IHighlighter
{
  private readonly IHighlighterTooltipProvider? myToolTip;

  public Highlighter(string key, TextRange range, string attributeId, IHighlighterTooltipProvider? toolTip, object userData)
  {
    Key = key;
    Range = range;
    AttributeId = attributeId;
    myToolTip = toolTip;
    UserData = userData;
  }

  public string Key { get; }

  public DocumentModel.IDocument Document { get; init; } = null!;

  public TextRange Range { get; }

  public string AttributeId { get; }

  public object UserData { get; }

  public IGutterMarkType GutterMarkType => null!;

  public RichTextBlock TryGetTooltip(HighlighterTooltipKind where) => myToolTip?.TryGetTooltip(this, where)!;

  public bool HasTooltip(HighlighterTooltipKind where) => myToolTip != null;
}
