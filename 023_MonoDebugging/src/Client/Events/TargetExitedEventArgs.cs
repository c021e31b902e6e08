namespace Mono.Debugging.Client.Events
{
  /// <summary>
  /// The debuggee exited with its exit code.
  /// </summary>
  public class TargetExitedEventArgs : TargetEventArgs
  {
    public TargetExitedEventArgs(int exitCode) : base(TargetEventType.TargetExited)
    {
      ExitCode = exitCode;
    }

    public int ExitCode { get; }
  }
}
