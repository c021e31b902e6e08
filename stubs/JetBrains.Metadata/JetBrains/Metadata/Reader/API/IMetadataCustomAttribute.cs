// Stand-in for the host metadata reader's custom attribute applied to an entity.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataCustomAttribute
  {
    IMetadataEntity Entity { get; }
    IMetadataMethod UsedConstructor { get; }
    MetadataAttributeValue[] ConstructorArguments { get; }
    MetadataCustomAttributeFieldInitialization[] InitializedFields { get; }
    MetadataCustomAttributePropertyInitialization[] InitializedProperties { get; }
  }
}
