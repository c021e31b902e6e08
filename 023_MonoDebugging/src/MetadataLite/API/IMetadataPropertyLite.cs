/*
 * Describes a property: its type, its token, an indexer check, and getter and setter methods,
 * either of which may be null.
 */
using JetBrains.Annotations;
using JetBrains.Metadata.Access;


namespace Mono.Debugging.MetadataLite.API
{
  public interface IMetadataPropertyLite : IMetadataTypeMemberLite, IMetadataEntityLite
  {
    IMetadataTypeLite Type { get; }

    [CanBeNull]
    IMetadataMethodLite Getter { get; }

    [CanBeNull]
    IMetadataMethodLite Setter { get; }

    bool IsIndexer();

    MetadataToken MetadataToken { get; }
  }
}
