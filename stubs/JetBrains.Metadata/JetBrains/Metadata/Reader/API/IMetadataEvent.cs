// Stand-in for the host metadata reader's event definition.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataEvent : IMetadataTypeMember
  {
    IMetadataMethod Adder { get; }
    IMetadataMethod Remover { get; }
  }
}
