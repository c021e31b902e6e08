// Stands in for the profiler libraries' reader of a section of fixed-size records, one after another, unaligned.
using System.Runtime.InteropServices;
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.Lifetimes;

namespace JetBrains.Common.Util.MemoryMappedStorage
{
  public class UnalignedBlittableStructStreamingSection<T> where T : unmanaged
  {
    private readonly Lifetime myLifetime;
    private readonly IMemoryMappedSection mySection;

    public UnalignedBlittableStructStreamingSection(Lifetime lifetime, IMemoryMappedSection section)
    {
      myLifetime = lifetime;
      mySection = section;
    }

    // The stand-in's storage hands out writable sections only.
    public UnalignedBlittableStructStreamingSection(Lifetime lifetime, IReadonlyMemoryMappedSection section) : this(lifetime, (IMemoryMappedSection) section)
    {
    }

    public IStreamingSectionEnumerator<T> GetEnumerator() => new Enumerator(mySection.LoadSectionData(myLifetime) ?? (IMemoryMappedSectionData) new EmptyData(), mySection, myLifetime);

    internal static bool TryRead(IMemoryMappedSectionData data, long position, out T value)
    {
      value = default;
      return data.TryRead(position, MemoryMarshal.AsBytes(MemoryMarshal.CreateSpan(ref value, 1)));
    }

    private sealed class Enumerator : IStreamingSectionEnumerator<T>
    {
      private IMemoryMappedSectionData myData;
      private readonly IMemoryMappedSection mySection;
      private readonly Lifetime myLifetime;
      private long myPosition;

      public Enumerator(IMemoryMappedSectionData data, IMemoryMappedSection section, Lifetime lifetime)
      {
        myData = data;
        mySection = section;
        myLifetime = lifetime;
      }

      public T Current { get; private set; }
      public bool HasCurrent { get; private set; }

      public bool MoveNext()
      {
        if (myData is EmptyData)
          myData = mySection.LoadSectionData(myLifetime) ?? myData;
        HasCurrent = TryRead(myData, myPosition, out var value);
        if (HasCurrent)
        {
          Current = value;
          myPosition += System.Runtime.CompilerServices.Unsafe.SizeOf<T>();
        }
        return HasCurrent;
      }
    }

    private sealed class EmptyData : IMemoryMappedSectionData
    {
      public long ReadyPosition => 0;
      public bool TryRead(long position, System.Span<byte> buffer) => buffer.IsEmpty;
    }
  }
}
