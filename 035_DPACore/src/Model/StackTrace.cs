using System;
using DPA.Core.Model.Id;

namespace DPA.Core.Model
{
  /// <summary>
  /// A stored stack trace, innermost frame first. A frame that could not be stored is null.
  /// </summary>
  public class StackTrace
  {
    public StackTrace(StackTraceId id, StackFrame[] stackFrames)
    {
      Id = id;
      StackFrames = stackFrames;
    }

    public StackTrace(StackFrame[] stackFrames) : this(StackTraceId.Empty, stackFrames)
    {
    }

    public StackTraceId Id { get; }
    public StackFrame[] StackFrames { get; }

    /// <summary>
    /// The topmost frame in the user's code, or null when no frame is.
    /// </summary>
    public StackFrame FirstUserFrame => Array.Find(StackFrames, frame => frame != null && frame.IsUserCode);

    public override string ToString() => string.Join(" <- ", (object[]) StackFrames);
  }
}
