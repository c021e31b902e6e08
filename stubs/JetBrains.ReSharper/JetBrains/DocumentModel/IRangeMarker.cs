// Stands in for the IDE's marker of a range in a document.

namespace JetBrains.DocumentModel;

public interface IRangeMarker
{
  IDocument Document { get; }

  DocumentRange DocumentRange { get; }

  bool IsGreedyToLeft { get; set; }

  bool IsGreedyToRight { get; set; }

  bool ReallyGreedy { get; set; }

  // The stand-in's documents are not edited under their markers, so a marker stays valid.
  bool IsValid => true;
}
