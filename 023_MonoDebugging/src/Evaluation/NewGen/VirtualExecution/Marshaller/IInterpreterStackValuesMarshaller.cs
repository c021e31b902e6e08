namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.Marshaller
{
  /// <summary>
  /// Turns interpreter values into the debuggee's values for a real call, and back; the engine makes it.
  /// </summary>
  public interface IInterpreterStackValuesMarshaller
  {
  }
}
