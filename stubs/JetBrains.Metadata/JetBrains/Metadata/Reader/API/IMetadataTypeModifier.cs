// Stand-in for the host metadata reader's required or optional modifier on a type.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataTypeModifier : IMetadataType
  {
    IMetadataType Type { get; }
  }
}
