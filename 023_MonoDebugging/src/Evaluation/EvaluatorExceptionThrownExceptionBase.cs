namespace Mono.Debugging.Evaluation
{
  /// <summary>
  /// The evaluated code threw; HasRealExceptionObject tells whether the debuggee holds the exception object.
  /// </summary>
  public abstract class EvaluatorExceptionThrownExceptionBase : EvaluatorException
  {
    protected EvaluatorExceptionThrownExceptionBase(string exceptionTypeName, string message) : base(message)
    {
      ExceptionTypeName = exceptionTypeName;
    }

    public string ExceptionTypeName { get; }
    public abstract bool HasRealExceptionObject { get; }
  }
}
