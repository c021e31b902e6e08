namespace Mono.Debugging.Client.CallStacks
{
  /// <summary>
  /// What the session shows of a frame: where its code comes from, its kind and source location.
  /// </summary>
  public interface IStackFrameProperties
  {
    StackFrameOrigin FrameOrigin { get; }

    StackFrameKind FrameKind { get; }

    SourceLocation SourceLocation { get; }

    bool IsExceptionTrace { get; }
  }
}
