// Stand-in for the host metadata reader's unmanaged pointer type.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataPointerType : IMetadataType
  {
    IMetadataType Type { get; }
    IMetadataTypeModifier[] TypeModifiers { get; }
    /// <summary>Whether a local of this type is pinned.</summary>
    bool Pinned { get; }
  }
}
