// Stand-in for the host metadata reader's property definition.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataProperty : IMetadataTypeMember
  {
    IMetadataType Type { get; }
    System.Reflection.PropertyAttributes Attributes { get; }
    IMetadataMethod Getter { get; }
    IMetadataMethod Setter { get; }
  }
}
