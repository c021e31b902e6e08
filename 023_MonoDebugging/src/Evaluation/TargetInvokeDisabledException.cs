namespace Mono.Debugging.Evaluation
{
  /// <summary>
  /// An evaluation needed to call a method in the debuggee while the options forbid calls.
  /// </summary>
  public class TargetInvokeDisabledException : EvaluatorException
  {
    public TargetInvokeDisabledException() : base("Target method invocation is disabled")
    {
    }
  }
}
