// Stands in for the profiler libraries' mapped view of section data: a pointer to Size bytes that start at Position.
using System;

namespace JetBrains.Common.MemoryMappedStorage
{
  public interface IReadonlyMemoryMappedView
  {
    IntPtr MappedPointer { get; }
    long Position { get; }
    long Size { get; }
  }
}
