using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces
{
  /// <summary>
  /// A value type value that can be boxed into an object of the given type.
  /// </summary>
  public interface IBoxableValue
  {
    IInterpreterStackValue Box(IMetadataType type);
  }
}
