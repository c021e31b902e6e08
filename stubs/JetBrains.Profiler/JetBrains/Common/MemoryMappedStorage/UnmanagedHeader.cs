// Stands in for the profiler libraries' header block: zeroed unmanaged memory that lives as long as its lifetime.
using System;
using System.Runtime.InteropServices;
using JetBrains.Lifetimes;

namespace JetBrains.Common.MemoryMappedStorage
{
  internal sealed class UnmanagedHeader : IMemoryMappedHeader
  {
    public UnmanagedHeader(Lifetime lifetime, int size)
    {
      DataPtr = Marshal.AllocHGlobal(size);
      Marshal.Copy(new byte[size], 0, DataPtr, size);
      lifetime.OnTermination(() => Marshal.FreeHGlobal(DataPtr));
    }

    public IntPtr DataPtr { get; }
  }
}
