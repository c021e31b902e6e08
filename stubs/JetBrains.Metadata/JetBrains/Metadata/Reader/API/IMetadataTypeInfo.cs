// Stand-in for the host metadata reader's type definition, which gives the type that refers to it.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataTypeInfo
  {
    string FullName { get; }
    IMetadataType ToClassType();
  }
}
