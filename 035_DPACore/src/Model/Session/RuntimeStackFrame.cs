namespace DPA.Core.Model.Session
{
  /// <summary>
  /// One frame of a stack trace in a running session: the method by its index in the session's
  /// method table, the sequence point the frame stands on when the method has one, and the IL offset
  /// (-1 when unknown, -2 when the method has no sequence points).
  /// </summary>
  public readonly record struct RuntimeStackFrame(int ManagedMethodIndex, JoinedSequencePoint? SequencePoint, int IlOffset)
  {
    /// <summary>
    /// A frame is user code when its method has sources, that is a sequence point.
    /// </summary>
    public bool IsUserCode => SequencePoint != null;
  }
}
