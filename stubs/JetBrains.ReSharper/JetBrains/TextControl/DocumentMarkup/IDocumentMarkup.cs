// Stands in for the IDE's markup of an open document: the highlighters placed over it, by key.
using System;
using JetBrains.DocumentModel;
using JetBrains.TextControl.Data;
using JetBrains.UI.RichText;
using JetBrains.Util;

namespace JetBrains.TextControl.DocumentMarkup;

public interface IDocumentMarkup
{
  IDocument Document { get; }

  IDisposable BatchChangeCookie(string name);

  IHighlighter AddHighlighterRegistered(string key, TextRange range, AreaType areaType, int? layer, string attributeId,
    ErrorStripeAttributes? errorStripeAttributes, IHighlighterTooltipProvider? toolTip, IGutterMarkType? gutterMark, object userData = null);

  void RemoveHighlighter(IHighlighter highlighter);

  /// <summary>The highlighters whose ranges meet the range (an empty range: those over its offset).</summary>
  System.Collections.Generic.IEnumerable<IHighlighter> GetHighlightersOver(TextRange range);

  void RemoveHighlighters(string key);

  /// <summary>The highlighters placed under the key.</summary>
  System.Collections.Generic.IEnumerable<IHighlighter> GetHighlightersEnumerable(string key);
}
