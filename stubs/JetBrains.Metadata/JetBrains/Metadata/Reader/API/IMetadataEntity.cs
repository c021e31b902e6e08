// Stand-in for the host metadata reader's metadata entity (a row with a token in its assembly).
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataEntity
  {
    JetBrains.Metadata.Access.MetadataToken Token { get; }

    IMetadataAssembly Assembly { get; }

    bool HasCustomAttribute(string attributeFullName);
    IMetadataCustomAttribute[] CustomAttributes { get; }
  }
}
