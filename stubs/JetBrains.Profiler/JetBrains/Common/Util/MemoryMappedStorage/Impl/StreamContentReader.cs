// Stands in for the profiler libraries' reader of a section's content from a position: values one after another, unaligned.
using System;
using System.Runtime.InteropServices;
using System.Text;
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.Lifetimes;

namespace JetBrains.Common.Util.MemoryMappedStorage.Impl
{
  public class StreamContentReader : IStreamContentReader
  {
    private readonly IMemoryMappedSectionData myData;

    public StreamContentReader(Lifetime lifetime, IMemoryMappedSectionData data, long position)
    {
      myData = data;
      CurrentPosition = position;
    }

    public long CurrentPosition { get; private set; }
    public long Length => myData.ReadyPosition;
    public bool HasDataToRead => CurrentPosition < Length;

    public T ReadUnaligned<T>() where T : unmanaged
    {
      T value = default;
      var bytes = MemoryMarshal.AsBytes(MemoryMarshal.CreateSpan(ref value, 1));
      if (!myData.TryRead(CurrentPosition, bytes))
        throw new InvalidOperationException($"{bytes.Length} bytes at {CurrentPosition} are not ready");
      CurrentPosition += bytes.Length;
      return value;
    }

    public byte ReadByte() => ReadUnaligned<byte>();
    public uint ReadUInt() => ReadUnaligned<uint>();
    public uint ReadUInt32() => ReadUnaligned<uint>();
    public ulong ReadUInt64() => ReadUnaligned<ulong>();
    public double ReadDouble() => ReadUnaligned<double>();

    public string ReadAnsiStringUntilNullOrEnd(int maxSize)
    {
      var text = new StringBuilder();
      for (var i = 0; i < maxSize && HasDataToRead; i++)
      {
        var c = ReadByte();
        if (c == 0) break;
        text.Append((char) c);
      }
      return text.ToString();
    }

    public string ReadUnicodeStringUntilNullOrEnd(int maxSize)
    {
      var text = new StringBuilder();
      for (var i = 0; i < maxSize && HasDataToRead; i += 2)
      {
        var c = ReadUnaligned<char>();
        if (c == '\0') break;
        text.Append(c);
      }
      return text.ToString();
    }
  }
}
