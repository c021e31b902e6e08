/*
 * Groups heap objects of one metadata type. It keeps the entries and a running byte total, so
 * count and size are read without rescanning.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Util;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Win32.HeapView
{
  internal class HeapObjectNode
  {
    private IMetadataTypeLite myMetadataType;
    private List<HeapObjectEntry> myEntries;

    public HeapObjectNode([NotNull] IMetadataTypeLite metadataType) => myMetadataType = metadataType;

    /// <summary>
    /// Created on first Add, so a node that never receives an entry allocates no list. Count and
    /// GetEntries read the field directly and treat null as empty.
    /// </summary>
    [NotNull]
    private List<HeapObjectEntry> Entries => myEntries ?? (myEntries = new List<HeapObjectEntry>());

    public long Size { get; private set; }

    public long Count => myEntries?.Count ?? 0;

    [NotNull]
    public IMetadataTypeLite MetadataType => myMetadataType;

    public void Add(HeapObjectEntry entry)
    {
      Entries.Add(entry);
      // Size grows by each entry's object size at insertion. Nothing removes entries, so it always
      // equals the sum over them.
      Size += (long) entry.Object.size;
    }

    /// <summary>
    /// Returns the live list, or a shared empty list when nothing was added.
    /// </summary>
    [NotNull]
    public IList<HeapObjectEntry> GetEntries() => (myEntries as IList<HeapObjectEntry>) ?? EmptyList<HeapObjectEntry>.InstanceList;
  }
}
