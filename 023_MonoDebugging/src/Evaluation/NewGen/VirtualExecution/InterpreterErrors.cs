namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
  /// <summary>
  /// The interpreter's failures: its own faults, and code that breaks the IL rules.
  /// </summary>
  public static class InterpreterErrors
  {
    public static InterpreterException InternalError(string message) => new InternalInterpreterException(message);

    public static InterpreterException VerificationError(string message) => new InterpreterException("IL verification failed: " + message);
  }
}
