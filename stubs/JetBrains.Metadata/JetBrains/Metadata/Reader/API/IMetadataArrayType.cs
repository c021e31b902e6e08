// Stand-in for the host metadata reader's array type.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataArrayType : IMetadataType
  {
    IMetadataType ElementType { get; }
    uint Rank { get; }
    /// <summary>The lower bounds the signature gives, one per dimension that has one; empty for a vector.</summary>
    int[] LBounds { get; }
  }
}
