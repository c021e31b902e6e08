using System;

namespace Mono.Debugging.Client
{
  /// <summary>
  /// The debugger itself failed (starting, attaching or reading the debuggee's state).
  /// </summary>
  public class DebuggerException : Exception
  {
    public DebuggerException(string message) : base(message)
    {
    }

    public DebuggerException(string message, Exception innerException) : base(message, innerException)
    {
    }
  }
}
