// Stands in for the IDE's markup of an open document: the highlighters drawn over it.
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.DocumentModel;
using JetBrains.TextControl.Data;
using JetBrains.UI.RichText;
using JetBrains.Util;

namespace JetBrains.TextControl.DocumentMarkup;

/// <summary>
/// Keeps a document's highlighters in one list under a lock. Highlighters are added or removed by
/// instance or by key, and queries return copied snapshots filtered by key or by overlap with a
/// range.
/// </summary>
public class DocumentMarkup : IDocumentMarkup
{
  private readonly List<Highlighter> myHighlighters = new();

  public DocumentMarkup(IDocument document) => Document = document;

  public IDocument Document { get; }

  /// <summary>The highlighters placed now, under the given key.</summary>
  public IReadOnlyList<IHighlighter> GetHighlighters(string key)
  {
    lock (myHighlighters) return myHighlighters.Where(h => h.Key == key).ToList();
  }

  public IEnumerable<IHighlighter> GetHighlightersEnumerable(string key) => GetHighlighters(key);

  public IEnumerable<IHighlighter> GetHighlightersOver(TextRange range)
  {
    lock (myHighlighters)
      return myHighlighters.Where(h => h.Range.StartOffset <= range.EndOffset && range.StartOffset <= h.Range.EndOffset).ToList();
  }

  public IDisposable BatchChangeCookie(string name) => new Batch();

  public IHighlighter AddHighlighterRegistered(string key, TextRange range, AreaType areaType, int? layer, string attributeId,
    ErrorStripeAttributes? errorStripeAttributes, IHighlighterTooltipProvider? toolTip, IGutterMarkType? gutterMark, object userData = null)
  {
    var highlighter = new Highlighter(key, range, attributeId, toolTip, userData) { Document = Document };
    lock (myHighlighters) myHighlighters.Add(highlighter);
    return highlighter;
  }

  public void RemoveHighlighter(IHighlighter highlighter)
  {
    lock (myHighlighters) myHighlighters.Remove((Highlighter) highlighter);
  }

  public void RemoveHighlighters(string key)
  {
    lock (myHighlighters) myHighlighters.RemoveAll(h => h.Key == key);
  }

  /// <summary>Changes are applied at once: a batch only brackets them.</summary>
  private sealed class Batch : IDisposable
  {
    public void Dispose()
    {
    }
  }
}
