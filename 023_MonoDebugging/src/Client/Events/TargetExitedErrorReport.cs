namespace Mono.Debugging.Client.Events
{
  /// <summary>
  /// Why a debuggee's session ended on an error the debugger could not recover from: the failing result code and
  /// its message.
  /// </summary>
  public class TargetExitedErrorReport
  {
    public TargetExitedErrorReport(int hResult, string message)
    {
      HResult = hResult;
      Message = message;
    }

    public int HResult { get; }

    public string Message { get; }
  }
}
