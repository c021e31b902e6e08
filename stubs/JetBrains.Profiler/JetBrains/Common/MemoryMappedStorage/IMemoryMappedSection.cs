// Stands in for the profiler libraries' section of a memory-mapped storage: the collector appends, readers load what is ready.
using System;
using JetBrains.Lifetimes;

namespace JetBrains.Common.MemoryMappedStorage
{
  public interface IMemoryMappedSection
  {
    int Type { get; }
    int Version { get; }

    /// <summary>The data written so far; null when the section has none.</summary>
    IMemoryMappedSectionData LoadSectionData(Lifetime lifetime);

    void Write(ReadOnlySpan<byte> data);
  }
}
