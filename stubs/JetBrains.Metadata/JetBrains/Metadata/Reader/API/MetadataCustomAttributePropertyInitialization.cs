// Stand-in for the host metadata reader's named property argument of a custom attribute.
namespace JetBrains.Metadata.Reader.API
{
  public class MetadataCustomAttributePropertyInitialization
  {
    public MetadataCustomAttributePropertyInitialization(IMetadataProperty property, MetadataAttributeValue value)
    {
      Property = property;
      Value = value;
    }

    public IMetadataProperty Property { get; }
    public MetadataAttributeValue Value { get; }
  }
}
