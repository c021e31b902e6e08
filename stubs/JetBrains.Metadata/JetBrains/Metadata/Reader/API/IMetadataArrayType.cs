// Stand-in for the host metadata reader's array type.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataArrayType : IMetadataType
  {
    IMetadataType ElementType { get; }
    uint Rank { get; }
  }
}
