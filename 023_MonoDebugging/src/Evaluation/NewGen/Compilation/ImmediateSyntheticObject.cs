using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Evaluation.NewGen.Compilation
{
  /// <summary>
  /// A debugger variable handed to the expression compiler as an alias: its name, the label the
  /// user sees, and its type.
  /// </summary>
  public class ImmediateSyntheticObject
  {
    public ImmediateSyntheticObject(string name, string label, IMetadataType metadataType)
    {
      Name = name;
      Label = label;
      MetadataType = metadataType;
    }

    public string Name { get; }

    public string Label { get; }

    public IMetadataType MetadataType { get; }
  }
}
