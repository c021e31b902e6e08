namespace Mono.Debugging.Evaluation
{
  /// <summary>
  /// The interpreted code threw an exception that exists only in the interpreter, named by its type and message.
  /// </summary>
  public class SyntheticEvaluatorExceptionThrownException : EvaluatorExceptionThrownExceptionBase
  {
    public SyntheticEvaluatorExceptionThrownException(string exceptionTypeName, string message)
      : base(exceptionTypeName, message)
    {
    }

    public override bool HasRealExceptionObject => false;
  }
}
