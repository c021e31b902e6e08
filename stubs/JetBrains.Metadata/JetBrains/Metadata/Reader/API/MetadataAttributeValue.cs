// Stand-in for the host metadata reader's custom attribute argument: its type and decoded value.
namespace JetBrains.Metadata.Reader.API
{
  public class MetadataAttributeValue
  {
    public MetadataAttributeValue(IMetadataType type, object value)
    {
      Type = type;
      Value = value;
    }

    public IMetadataType Type { get; }
    public object Value { get; }
  }
}
