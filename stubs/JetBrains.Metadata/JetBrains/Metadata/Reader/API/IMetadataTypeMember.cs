// Stand-in for the host metadata reader's member of a type (field, method, property, event).
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataTypeMember : IMetadataEntity
  {
    string Name { get; }

    IMetadataTypeInfo DeclaringType { get; }
  }
}
