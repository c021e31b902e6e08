// Stand-in for the host metadata reader's reference to a generic parameter by position.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataTypeParameterReferenceType : IMetadataType
  {
    IMetadataTypeParameter TypeParameter { get; }
  }
}
