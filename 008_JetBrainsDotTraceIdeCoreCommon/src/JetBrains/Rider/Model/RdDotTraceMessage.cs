namespace JetBrains.Rider.Model
{
  /// <summary>The protocol's message of the profiler about a profiled process.</summary>
  public class RdDotTraceMessage
  {
    public RdDotTraceMessage(int pid, string message, bool isError)
    {
      Pid = pid;
      Message = message;
      IsError = isError;
    }

    public int Pid { get; }

    public string Message { get; }

    public bool IsError { get; }
  }
}
