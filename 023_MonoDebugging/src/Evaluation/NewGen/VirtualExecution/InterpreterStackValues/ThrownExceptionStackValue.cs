using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues
{
  /// <summary>
  /// An exception thrown by interpreted code (or raised by the interpreter, such as a null dereference),
  /// carried until a handler takes it or the evaluation ends with it.
  /// </summary>
  public class ThrownExceptionStackValue : InterpreterStackValueBase
  {
    public ThrownExceptionStackValue(IInterpreterStackValue exception) : base(exception.Type)
    {
      Exception = exception;
    }

    public IInterpreterStackValue Exception { get; }
  }
}
