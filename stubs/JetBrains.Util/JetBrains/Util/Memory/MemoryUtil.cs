// Stand-in for the platform's memory helper.
using System;
using System.Runtime;

namespace JetBrains.Util.Memory
{
  public static class MemoryUtil
  {
    public static unsafe void CopyMemoryNormal(void* source, void* destination, uint count) => Buffer.MemoryCopy(source, destination, count, count);

    /// <summary>Full blocking collection that also compacts the large object heap.</summary>
    public static void CollectGarbageAggressively()
    {
      GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
      GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced, true, true);
      GC.WaitForPendingFinalizers();
      GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced, true, true);
    }
  }
}
