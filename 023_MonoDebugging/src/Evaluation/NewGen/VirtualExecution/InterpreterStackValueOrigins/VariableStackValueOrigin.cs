using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValueOrigins
{
  /// <summary>
  /// A local or argument slot of an interpreted frame: reads give its current value, writes replace it.
  /// </summary>
  public class VariableStackValueOrigin : IInterpreterStackValueOrigin
  {
    private IInterpreterStackValue myValue;

    public VariableStackValueOrigin(IInterpreterStackValue value)
    {
      myValue = value;
    }

    public IInterpreterStackValue GetStackValue() => myValue;

    public void SetValue(IInterpreterStackValue value) => myValue = value;
  }
}
