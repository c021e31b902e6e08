// Stands in for the profiler libraries' section directory entry: type, version and a way to open the section.
using JetBrains.Lifetimes;

namespace JetBrains.Common.MemoryMappedStorage
{
  public interface ISectionHeader
  {
    int Type { get; }
    int Version { get; }
    IMemoryMappedSection CreateSection(Lifetime lifetime);
  }
}
