namespace Mono.Debugging.Evaluation
{
  /// <summary>
  /// An evaluation in the debuggee didn't finish within the allowed time.
  /// </summary>
  public class TimeOutException : EvaluatorException
  {
    public TimeOutException(string message) : base(message)
    {
    }
  }
}
