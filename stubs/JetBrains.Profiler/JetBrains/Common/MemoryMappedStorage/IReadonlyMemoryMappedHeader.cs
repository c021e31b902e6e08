// Stands in for the profiler libraries' header block of a section, read in place.
using System;

namespace JetBrains.Common.MemoryMappedStorage
{
  public interface IReadonlyMemoryMappedHeader
  {
    IntPtr DataPtr { get; }
  }
}
