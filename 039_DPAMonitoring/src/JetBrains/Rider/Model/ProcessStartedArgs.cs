namespace JetBrains.Rider.Model
{
  /// <summary>
  /// The pids of a process that has started, and of the debugger it runs under (0 for none).
  /// </summary>
  public sealed record ProcessStartedArgs(int StartedProcessPid, int DebuggerPid);
}
