using System;

namespace Mono.Debugging.Client
{
  /// <summary>
  /// The debugger could not start, attach to or open its debuggee; <see cref="IsRuntimeLibraryNotFound"/> tells
  /// that the runtime's own library was not found.
  /// </summary>
  public class DebuggerStartupException : DebuggerException
  {
    public DebuggerStartupException(string message, bool isRuntimeLibraryNotFound) : base(message)
    {
      IsRuntimeLibraryNotFound = isRuntimeLibraryNotFound;
    }

    public DebuggerStartupException(string message, Exception innerException, bool isRuntimeLibraryNotFound) : base(message, innerException)
    {
      IsRuntimeLibraryNotFound = isRuntimeLibraryNotFound;
    }

    public bool IsRuntimeLibraryNotFound { get; }
  }
}
