// Stand-in for the host metadata reader's type reference.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataType
  {
    string FullName { get; }
  }
}
