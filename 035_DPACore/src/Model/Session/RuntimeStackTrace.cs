/*
 * Wraps stack frames and reports whether any frame is user code; an empty array gives false.
 */
using System.Linq;

namespace DPA.Core.Model.Session
{
  public readonly record struct RuntimeStackTrace(RuntimeStackFrame[] StackFrames)
  {
    public RuntimeStackFrame[] StackFrames { get; init; } = StackFrames;

    public bool HasUserFrame => StackFrames.Any(frame => frame.IsUserCode);
  }
}
