// Stands in for the profiler libraries' section of a memory-mapped storage: the collector appends, readers load what is ready.
using System;
using JetBrains.Lifetimes;

namespace JetBrains.Common.MemoryMappedStorage
{
  public interface IMemoryMappedSection : IReadonlyMemoryMappedSection
  {
    /// <summary>A header block of the given size, zeroed, for the section's writer.</summary>
    IMemoryMappedHeader CreateHeader(Lifetime lifetime, int size) => new UnmanagedHeader(lifetime, size);

    IReadonlyMemoryMappedSectionData IReadonlyMemoryMappedSection.LoadSectionData(Lifetime lifetime) => LoadSectionData(lifetime);

    int Type { get; }
    int Version { get; }

    /// <summary>The data written so far; null when the section has none.</summary>
    new IMemoryMappedSectionData LoadSectionData(Lifetime lifetime);

    void Write(ReadOnlySpan<byte> data);
  }
}
