// Stand-in for the host metadata reader's custom attribute applied to an entity.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataCustomAttribute
  {
    IMetadataEntity Entity { get; }
  }
}
