// Stands in for the profiler libraries' header block of a section, written in place.
namespace JetBrains.Common.MemoryMappedStorage
{
  public interface IMemoryMappedHeader : IReadonlyMemoryMappedHeader
  {
  }
}
