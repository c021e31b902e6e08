using DPA.Core.Model.Id;

namespace DPA.Core.Model
{
  /// <summary>
  /// A stored sequence point: the source positions of a frame in a document.
  /// </summary>
  public class SequencePoint
  {
    public SequencePoint(SequencePointId id, DocumentPosition[] documentPositions, Document document)
    {
      Id = id;
      DocumentPositions = documentPositions;
      Document = document;
    }

    public SequencePointId Id { get; }
    public DocumentPosition[] DocumentPositions { get; }
    public Document Document { get; }

    public override string ToString() => $"{Document?.Url}:{string.Join(",", DocumentPositions ?? System.Array.Empty<DocumentPosition>())}";
  }
}
