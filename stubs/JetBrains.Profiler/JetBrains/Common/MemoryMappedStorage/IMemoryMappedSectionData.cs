// Stands in for the profiler libraries' loaded section data: the bytes ready so far, read at any position.
using System;
using JetBrains.Lifetimes;

namespace JetBrains.Common.MemoryMappedStorage
{
  public interface IMemoryMappedSectionData : IReadonlyMemoryMappedSectionData
  {
    IReadonlyMemoryMappedView IReadonlyMemoryMappedSectionData.MapView(Lifetime lifetime, long offset, int size) => new CopiedView(lifetime, this, offset, size);

    /// <summary>Bytes ready to read; grows as the collector writes more.</summary>
    new long ReadyPosition { get; }

    /// <summary>Fills the buffer from the position; false when not that many bytes are ready.</summary>
    bool TryRead(long position, Span<byte> buffer);
  }
}
