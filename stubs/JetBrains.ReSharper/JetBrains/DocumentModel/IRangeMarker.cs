// Stands in for the IDE's marker of a range in a document.

namespace JetBrains.DocumentModel;

public interface IRangeMarker
{
  IDocument Document { get; }

  DocumentRange DocumentRange { get; }
}
