namespace Mono.Debugging.Evaluation
{
  /// <summary>
  /// The evaluated code threw the debuggee's exception object Exception.
  /// </summary>
  public class EvaluatorExceptionThrownException<TValue> : EvaluatorExceptionThrownExceptionBase
  {
    public EvaluatorExceptionThrownException(TValue exception, string exceptionTypeName, string message)
      : base(exceptionTypeName, message)
    {
      Exception = exception;
    }

    public TValue Exception { get; }
    public override bool HasRealExceptionObject => true;
  }
}
