// Addition to the soft debugger client library's StackFrame: its location replaced by one read from the symbols, which Debian's build keeps internal.
using System.Reflection;

namespace Mono.Debugger.Soft
{
  public static class StackFrameAdditions
  {
    private static readonly FieldInfo ourLocationField = typeof(StackFrame).GetField("location", DirectRequest.Internal);

    /// <summary>Points the frame at the source file and span given, at its IL offset.</summary>
    public static void SetLocation(this StackFrame frame, string sourceFile, int line, int column, int endLine, int endColumn, byte[] hash)
    {
      var location = (Location) typeof(Location).GetConstructors(DirectRequest.Internal)[0].Invoke(new object[]
        { frame.VirtualMachine, frame.Method, -1L, frame.ILOffset, sourceFile, line, column, endLine, endColumn, hash });
      ourLocationField.SetValue(frame, location);
    }
  }
}
