// Stands in for the profiler libraries' memory-mapped storage: a file holding typed sections that a collector writes and readers stream.
using JetBrains.Lifetimes;

namespace JetBrains.Common.MemoryMappedStorage
{
  public interface IMemoryMappedStorage : ISectionsContainer
  {
    IMemoryMappedSection CreateSection(Lifetime lifetime, int type, int version);

    /// <summary>A section of no particular type; sections here grow as they are written, whatever the size asked.</summary>
    IMemoryMappedSection CreateSection(Lifetime lifetime, int size) => CreateSection(lifetime, 0, 0);
  }
}
