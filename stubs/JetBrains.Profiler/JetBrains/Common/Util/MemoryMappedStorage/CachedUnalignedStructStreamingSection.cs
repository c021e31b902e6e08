// Stands in for the profiler libraries' random-access reader of a section of fixed-size records, cached once read.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.Lifetimes;

namespace JetBrains.Common.Util.MemoryMappedStorage
{
  public class CachedUnalignedStructStreamingSection<T> where T : unmanaged
  {
    private readonly IMemoryMappedSection mySection;
    private readonly Lifetime myLifetime;
    private readonly List<T> myCache = new List<T>();

    public CachedUnalignedStructStreamingSection(Lifetime lifetime, IMemoryMappedSection section)
    {
      myLifetime = lifetime;
      mySection = section;
    }

    public int CurrentCount => (int) ((mySection.LoadSectionData(myLifetime)?.ReadyPosition ?? 0) / Unsafe.SizeOf<T>());

    public T this[int index]
    {
      get
      {
        if (index >= myCache.Count)
        {
          var data = mySection.LoadSectionData(myLifetime);
          while (data != null && myCache.Count <= index &&
                 UnalignedBlittableStructStreamingSection<T>.TryRead(data, (long) myCache.Count * Unsafe.SizeOf<T>(), out var value))
            myCache.Add(value);
        }
        return myCache[index];
      }
    }
  }
}
