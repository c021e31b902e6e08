using JetBrains.DocumentModel;

namespace DPA.Core.Presentation.Impl
{
  /// <summary>
  /// A frame without sequence points, placed on the name of its method's declaration.
  /// </summary>
  public class MethodNameFrameInfoInDocument : FrameInfoInDocument
  {
    public MethodNameFrameInfoInDocument(FrameInfo frame, IRangeMarker marker) : base(frame, marker)
    {
    }
  }
}
