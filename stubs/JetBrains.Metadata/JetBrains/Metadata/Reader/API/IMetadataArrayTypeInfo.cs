// Stand-in for the host metadata reader's definition behind an array class type, giving the array type.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataArrayTypeInfo : IMetadataTypeInfo
  {
    IMetadataArrayType ArrayType { get; }
  }
}
