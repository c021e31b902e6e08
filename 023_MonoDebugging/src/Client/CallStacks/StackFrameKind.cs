namespace Mono.Debugging.Client.CallStacks
{
  /// <summary>
  /// What kind of code a frame runs.
  /// </summary>
  public enum StackFrameKind
  {
    ILFrame,
    NativeFrame,
    /// <summary>A frame of the runtime itself, such as a transition.</summary>
    CLR,
  }
}
