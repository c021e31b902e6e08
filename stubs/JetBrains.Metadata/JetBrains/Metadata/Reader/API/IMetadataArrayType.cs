// Stand-in for the host metadata reader's array type.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataArrayType : IMetadataType
  {
    IMetadataType ElementType { get; }
    uint Rank { get; }
    /// <summary>The lower bounds the signature gives, one per dimension that has one; empty for a vector.</summary>
    int[] LBounds { get; }
    /// <summary>The sizes the signature gives, one per dimension that has one.</summary>
    uint[] Sizes { get; }
    IMetadataTypeModifier[] TypeModifiers { get; }
    /// <summary>Whether a local of this type is pinned.</summary>
    bool Pinned { get; }
  }
}
