// Stand-in for the host metadata reader's generic parameter of a type or method.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataTypeParameter : IMetadataType
  {
    int Index { get; }
    TypeParameterKind Kind { get; }
  }
}
