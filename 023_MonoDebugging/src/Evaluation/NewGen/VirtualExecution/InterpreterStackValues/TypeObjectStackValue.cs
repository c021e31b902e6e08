using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues
{
  /// <summary>
  /// A System.Type object standing for a metadata type.
  /// </summary>
  public class TypeObjectStackValue : InterpreterStackValueBase
  {
    public TypeObjectStackValue(IMetadataType metadataTypeValue, IMetadataType type) : base(type)
    {
      MetadataTypeValue = metadataTypeValue;
    }

    public IMetadataType MetadataTypeValue { get; }
  }
}
