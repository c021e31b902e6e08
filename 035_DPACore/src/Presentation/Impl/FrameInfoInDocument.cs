using DPA.Core.Model.Id;
using JetBrains.DocumentModel;

namespace DPA.Core.Presentation.Impl
{
  /// <summary>
  /// A frame as it shows in an open document: the range marker over its text.
  /// </summary>
  public abstract class FrameInfoInDocument
  {
    protected FrameInfoInDocument(FrameInfo frame, IRangeMarker marker)
    {
      Frame = frame;
      Marker = marker;
    }

    public FrameInfo Frame { get; }
    public IRangeMarker Marker { get; }
    public StackFrameId Id => Frame.Id;

    public override string ToString() => $"{Frame} at {Marker?.DocumentRange}";
  }
}
