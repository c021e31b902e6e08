/*
 * An immutable per-type heap summary that pairs a metadata type with a count and a size, both
 * 64-bit, all set in the constructor.
 */
using JetBrains.Annotations;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Client.HeapView
{
  public readonly struct ManagedHeapTypeInfo
  {
    [NotNull]
    public IMetadataTypeLite MetadataType { get; }

    public long Count { get; }
    public long Size { get; }

    public ManagedHeapTypeInfo([NotNull] IMetadataTypeLite metadataType, long count, long size)
    {
      MetadataType = metadataType;
      Count = count;
      Size = size;
    }
  }
}
