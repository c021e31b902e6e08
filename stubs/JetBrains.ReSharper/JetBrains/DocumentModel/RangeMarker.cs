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
}
