using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValueOrigins;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces
{
  /// <summary>
  /// A value on the interpreter's evaluation stack, with the metadata type it has there.
  /// </summary>
  public interface IInterpreterStackValue : IInterpreterStackValueOrigin
  {
    IMetadataType Type { get; }

    /// <summary>The value as the given primitive; throws for values that are not primitives.</summary>
    T GetPrimitiveValue<T>();
  }
}
