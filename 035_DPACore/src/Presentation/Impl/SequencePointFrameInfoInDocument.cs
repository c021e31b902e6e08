using JetBrains.DocumentModel;

namespace DPA.Core.Presentation.Impl
{
  /// <summary>
  /// A frame placed by its sequence point, with the checksum its document had when the debug info was written.
  /// </summary>
  public class SequencePointFrameInfoInDocument : FrameInfoInDocument
  {
    public SequencePointFrameInfoInDocument(FrameInfo frame, IRangeMarker marker) : base(frame, marker)
    {
      InitialChecksum = new DocumentChecksumPair(frame.SequencePoint.Document.ChecksumAlgorithmId, frame.SequencePoint.Document.Checksum);
    }

    public DocumentChecksumPair InitialChecksum { get; }
  }
}
