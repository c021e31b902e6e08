// Stand-in for the host metadata reader's field definition.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataField : IMetadataTypeMember
  {
    IMetadataType Type { get; }
    System.Reflection.FieldAttributes Attributes { get; }
    object GetLiteralValue();
  }
}
