namespace Mono.Debugging.Client.DebuggerOptions
{
  /// <summary>
  /// How the session came to its process: debugging it, only running it under the debugger, attached to it,
  /// reading a crash dump of it, and the like.
  /// </summary>
  public enum DebugKind
  {
    Debug,
    Run,
    /// <summary>The IDE's project started under the debugger.</summary>
    AppProject,
    Attach,
    CrashDump,
    /// <summary>The IDE itself debugged.</summary>
    DebugIde,
    /// <summary>A live process (not a dump).</summary>
    Live,
    /// <summary>Every frame is the user's code.</summary>
    MyCode,
  }
}
