namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces
{
  /// <summary>
  /// A value that lives in the debuggee, known by its address there.
  /// </summary>
  public interface IRealInterpreterStackValue : IInterpreterStackValue
  {
    long Address { get; }
  }
}
