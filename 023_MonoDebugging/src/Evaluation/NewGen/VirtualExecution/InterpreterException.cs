using System;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
  /// <summary>
  /// The IL interpreter met code or values it cannot run.
  /// </summary>
  public class InterpreterException : Exception
  {
    public InterpreterException(string message) : base(message)
    {
    }
  }
}
