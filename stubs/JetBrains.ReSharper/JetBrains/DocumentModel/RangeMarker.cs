// Stands in for the IDE's marker of a range in a document; the stand-in documents don't change, so the range stays.

namespace JetBrains.DocumentModel;

public sealed class RangeMarker : IRangeMarker
{
  public RangeMarker(DocumentRange documentRange)
  {
    DocumentRange = documentRange;
  }

  public IDocument Document => DocumentRange.Document;

  public DocumentRange DocumentRange { get; }

  // Whether typing at an edge grows the range: the stand-in's documents are not edited under their markers.
  public bool IsGreedyToLeft { get; set; }

  public bool IsGreedyToRight { get; set; }

  public bool ReallyGreedy { get; set; }
}
