// Stands in for the profiler libraries' section of fixed-size elements read by index; the count grows as the writer appends.
using System;
using System.Buffers.Binary;
using System.Runtime.CompilerServices;
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.Lifetimes;

namespace JetBrains.Common.Util.MemoryMappedStorage
{
  public abstract class IndexableStreamingSection<T> where T : unmanaged
  {
    private readonly Lifetime myLifetime;
    private readonly IReadonlyMemoryMappedSection mySection;

    protected IndexableStreamingSection(Lifetime lifetime, IReadonlyMemoryMappedSection section)
    {
      myLifetime = lifetime;
      mySection = section;
    }

    public int CurrentCount => (int)((mySection.LoadSectionData(myLifetime)?.ReadyPosition ?? 0) / Unsafe.SizeOf<T>());

    public T this[int index]
    {
      get
      {
        var size = Unsafe.SizeOf<T>();
        var data = mySection.LoadSectionData(myLifetime) ?? throw new IndexOutOfRangeException();
        using var viewLifetime = new LifetimeDefinition();
        var view = data.MapView(viewLifetime.Lifetime, (long)index * size, size);
        if (view.Size < size)
          throw new IndexOutOfRangeException();
        return ReadElement(new Reader(view.MappedPointer));
      }
    }

    protected abstract T ReadElement(IBlittableContentReader reader);

    private sealed unsafe class Reader(IntPtr pointer) : IBlittableContentReader
    {
      private int myOffset;

      public int ReadInt32()
      {
        var value = BinaryPrimitives.ReadInt32LittleEndian(new ReadOnlySpan<byte>((byte*)pointer + myOffset, sizeof(int)));
        myOffset += sizeof(int);
        return value;
      }
    }
  }
}
