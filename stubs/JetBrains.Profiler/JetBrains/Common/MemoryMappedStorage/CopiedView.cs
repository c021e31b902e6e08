// Stands in for the profiler libraries' mapped view: the ready bytes of the range copied into unmanaged memory for the view's lifetime.
using System;
using System.Runtime.InteropServices;
using JetBrains.Lifetimes;

namespace JetBrains.Common.MemoryMappedStorage
{
  internal sealed class CopiedView : IReadonlyMemoryMappedView
  {
    public CopiedView(Lifetime lifetime, IMemoryMappedSectionData data, long offset, int size)
    {
      Position = offset;
      var bytes = new byte[Math.Max(0, Math.Min(size, data.ReadyPosition - offset))];
      data.TryRead(offset, bytes);
      Size = bytes.Length;
      MappedPointer = Marshal.AllocHGlobal(Math.Max(1, bytes.Length));
      Marshal.Copy(bytes, 0, MappedPointer, bytes.Length);
      lifetime.OnTermination(() => Marshal.FreeHGlobal(MappedPointer));
    }

    public IntPtr MappedPointer { get; }
    public long Position { get; }
    public long Size { get; }
  }
}
