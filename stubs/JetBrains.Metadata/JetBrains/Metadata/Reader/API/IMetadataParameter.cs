// Stand-in for the host metadata reader's method parameter.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataParameter
  {
    string Name { get; }

    IMetadataType Type { get; }
    object DefaultValue { get; }
  }
}
