// Stands in for the IDE's highlighter placed in a document's markup: its key, range, style id, tooltip and the data it carries.
using JetBrains.UI.RichText;
using JetBrains.Util;

namespace JetBrains.TextControl.DocumentMarkup;

public sealed class Highlighter : IHighlighter
{
  private readonly RichTextBlock? myToolTip;

  public Highlighter(string key, TextRange range, string attributeId, RichTextBlock? toolTip, object userData)
  {
    Key = key;
    Range = range;
    AttributeId = attributeId;
    myToolTip = toolTip;
    UserData = userData;
  }

  public string Key { get; }

  public TextRange Range { get; }

  public string AttributeId { get; }

  public object UserData { get; }

  public IGutterMarkType GutterMarkType => null!;

  public RichTextBlock TryGetTooltip(HighlighterTooltipKind where) => myToolTip!;

  public bool HasTooltip(HighlighterTooltipKind where) => myToolTip != null;
}
