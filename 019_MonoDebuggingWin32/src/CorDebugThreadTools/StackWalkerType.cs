namespace Mono.Debugging.Win32.CorDebugThreadTools
{
  /// <summary>Live processes are walked chain by chain; dumps through the runtime's stack walk.</summary>
  public enum StackWalkerType
  {
    Live,
    Dump,
  }
}
