namespace Mono.Debugging.Client.Events
{
  /// <summary>
  /// Why the debuggee stopped or what happened to it, as the session reports it to the IDE.
  /// </summary>
  public enum TargetEventType
  {
    TargetHitBreakpoint,
    TargetInterrupted,
    TargetStopped,
    TargetExited,
    ExceptionThrown,
    UnhandledException
  }
}
