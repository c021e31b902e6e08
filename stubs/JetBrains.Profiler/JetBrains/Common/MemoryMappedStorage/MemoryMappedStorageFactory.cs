// Stands in for the profiler libraries' storage factory: a new storage over a file that holds its header, or one already written.
using JetBrains.Lifetimes;
using Microsoft.Win32.SafeHandles;

namespace JetBrains.Common.MemoryMappedStorage
{
  public static class MemoryMappedStorageFactory
  {
    public static IMemoryMappedStorage Create(Lifetime lifetime, SafeFileHandle handle, int alignment) => new FileSectionStorage(handle);

    public static IMemoryMappedStorage OpenReadWrite(Lifetime lifetime, SafeFileHandle handle, int alignment) => new FileSectionStorage(handle);
  }
}
