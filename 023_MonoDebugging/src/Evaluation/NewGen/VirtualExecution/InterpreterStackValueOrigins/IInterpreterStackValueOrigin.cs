using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValueOrigins
{
  /// <summary>
  /// Where a value sits for the interpreter: a stack slot, a local, an argument. A value on the
  /// stack is its own origin.
  /// </summary>
  public interface IInterpreterStackValueOrigin
  {
    IInterpreterStackValue GetStackValue();

    void SetValue(IInterpreterStackValue value);
  }
}
