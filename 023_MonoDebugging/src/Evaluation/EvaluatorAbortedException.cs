namespace Mono.Debugging.Evaluation
{
  /// <summary>
  /// An evaluation was stopped from outside (aborted or timed out) before it gave a result.
  /// </summary>
  public class EvaluatorAbortedException : EvaluatorException
  {
    public EvaluatorAbortedException(string message = "Evaluation was aborted") : base(message)
    {
    }
  }
}
