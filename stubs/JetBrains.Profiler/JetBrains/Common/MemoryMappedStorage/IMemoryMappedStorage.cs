// Stands in for the profiler libraries' memory-mapped storage: a file holding typed sections that a collector writes and readers stream.
using JetBrains.Lifetimes;

namespace JetBrains.Common.MemoryMappedStorage
{
  public interface IMemoryMappedStorage : ISectionsContainer
  {
    IMemoryMappedSection CreateSection(Lifetime lifetime, int type, int version);
  }
}
