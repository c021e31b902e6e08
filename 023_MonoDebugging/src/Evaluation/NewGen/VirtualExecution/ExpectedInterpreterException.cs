namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
  /// <summary>
  /// The interpreted code threw an exception, as the user's code may: its type name and message
  /// are shown as the expression's result.
  /// </summary>
  public class ExpectedInterpreterException : InterpreterException
  {
    public ExpectedInterpreterException(string exceptionTypeName, string exceptionMessage)
      : base($"{exceptionTypeName}: {exceptionMessage}")
    {
      ExceptionTypeName = exceptionTypeName;
      ExceptionMessage = exceptionMessage;
    }

    public string ExceptionTypeName { get; }
    public string ExceptionMessage { get; }
  }
}
