namespace Mono.Debugging.Client.DebuggerOptions
{
  /// <summary>
  /// Whether the session debugs its process or only runs it under the debugger.
  /// </summary>
  public enum DebugKind
  {
    Debug,
    Run,
  }
}
