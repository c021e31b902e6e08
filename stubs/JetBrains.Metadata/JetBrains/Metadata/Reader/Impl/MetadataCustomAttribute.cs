// Stand-in for the host metadata reader's custom attribute: one application of an attribute to an entity.
using JetBrains.Metadata.Reader.API;

namespace JetBrains.Metadata.Reader.Impl
{
  public class MetadataCustomAttribute : IMetadataCustomAttribute
  {
    public MetadataCustomAttribute(IMetadataEntity entity) => Entity = entity;

    public IMetadataEntity Entity { get; }
  }
}
