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

    /// <summary>With the error that ended the session, if one did, and whether the debuggee must be killed.</summary>
    public TargetExitedEventArgs(int exitCode, TargetExitedErrorReport errorReport, bool isForceTerminationRequired)
      : this(exitCode)
    {
      ErrorReport = errorReport;
      IsForceTerminationRequired = isForceTerminationRequired;
    }

    public int ExitCode { get; }

    public TargetExitedErrorReport ErrorReport { get; }

    public bool IsForceTerminationRequired { get; }
  }
}
