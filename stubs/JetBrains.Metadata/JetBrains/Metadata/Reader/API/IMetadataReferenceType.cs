// Stand-in for the host metadata reader's managed reference (by-ref) type.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataReferenceType : IMetadataType
  {
    IMetadataType Type { get; }
    IMetadataTypeModifier[] TypeModifiers { get; }
    /// <summary>Whether a local of this type is pinned.</summary>
    bool Pinned { get; }
  }
}
