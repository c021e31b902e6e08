// Stands in for the profiler libraries' section data as a reader sees it: views mapped over a range.
using JetBrains.Lifetimes;

namespace JetBrains.Common.MemoryMappedStorage
{
  public interface IReadonlyMemoryMappedSectionData
  {
    long ReadyPosition { get; }

    IReadonlyMemoryMappedView MapView(Lifetime lifetime, long offset, int size);
  }
}
