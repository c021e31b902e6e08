// Stands in for the IDE backend's adapter that sends a document's highlighter changes to the frontend's editor; here it keeps the drawn highlighters.
using System.Collections.Generic;
using JetBrains.TextControl.DocumentMarkup;

namespace JetBrains.RdBackend.Common.Features.Daemon;

public class RiderMarkupModelContributor : IRiderMarkupModelAdapter
{
  public RiderMarkupModelContributor(DocumentMarkup documentMarkup) => DocumentMarkup = documentMarkup;

  public DocumentMarkup DocumentMarkup { get; }

  /// <summary>The highlighters drawn in the editor now, in the order added.</summary>
  public List<IHighlighter> Highlighters { get; } = new();

  public void OnHighlighterChanged(ICollection<IHighlighter>? added, ICollection<IHighlighter>? removed, ICollection<IHighlighter>? updated)
  {
    if (removed != null) Highlighters.RemoveAll(removed.Contains);
    if (added != null) Highlighters.AddRange(added);
  }
}
