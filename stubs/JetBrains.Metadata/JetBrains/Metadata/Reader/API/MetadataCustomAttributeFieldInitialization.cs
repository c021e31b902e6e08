// Stand-in for the host metadata reader's named field argument of a custom attribute.
namespace JetBrains.Metadata.Reader.API
{
  public class MetadataCustomAttributeFieldInitialization
  {
    public MetadataCustomAttributeFieldInitialization(IMetadataField field, MetadataAttributeValue value)
    {
      Field = field;
      Value = value;
    }

    public IMetadataField Field { get; }
    public MetadataAttributeValue Value { get; }
  }
}
