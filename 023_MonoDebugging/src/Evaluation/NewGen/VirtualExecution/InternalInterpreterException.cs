namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
  /// <summary>
  /// The interpreter met a state its own logic should not reach.
  /// </summary>
  public class InternalInterpreterException : InterpreterException
  {
    public InternalInterpreterException(string message) : base(message)
    {
    }
  }
}
