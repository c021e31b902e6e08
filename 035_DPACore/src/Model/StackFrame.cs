using DPA.Core.Model.Id;

namespace DPA.Core.Model
{
  /// <summary>
  /// A stored frame: the method, the sequence point it stands on when the method has sources, and
  /// the IL offset.
  /// </summary>
  public class StackFrame
  {
    public StackFrame(StackFrameId id, Method method, SequencePoint sequencePoint, int ilOffset)
    {
      Id = id;
      Method = method;
      SequencePoint = sequencePoint;
      IlOffset = ilOffset;
    }

    public StackFrame(Method method, SequencePoint sequencePoint, int ilOffset)
      : this(StackFrameId.Empty, method, sequencePoint, ilOffset)
    {
    }

    public StackFrameId Id { get; }
    public Method Method { get; }
    public SequencePoint SequencePoint { get; }
    public int IlOffset { get; }

    /// <summary>
    /// User code is code with sources, that is with a sequence point.
    /// </summary>
    public bool IsUserCode => SequencePoint != null;

    public Method UserMethod => Method.UserMethod;

    public override string ToString() => $"{Method} +IL_{IlOffset:X4}";
  }
}
