namespace Mono.Debugging.Evaluation
{
  /// <summary>
  /// An evaluation would have to let the debuggee's other threads run, and that was not allowed.
  /// </summary>
  public class CrossThreadDependencyRejectedException : EvaluatorException
  {
    public CrossThreadDependencyRejectedException() : base("The function evaluation requires all threads to run")
    {
    }
  }
}
