// Stands in for the serialization library's UnsafeWriter: appends primitive values to a growing little-endian byte buffer.
using System;
using System.Buffers.Binary;
using System.Text;

namespace JetBrains.Serialization
{
  public partial class UnsafeWriter
  {
    private byte[] myData = new byte[256];

    public int Count { get; private set; }

    private Span<byte> Alloc(int size)
    {
      if (Count + size > myData.Length)
        Array.Resize(ref myData, Math.Max(myData.Length * 2, Count + size));
      var span = myData.AsSpan(Count, size);
      Count += size;
      return span;
    }

    public void Write(bool value) => Write((byte)(value ? 1 : 0));

    public void Write(byte value) => Alloc(1)[0] = value;

    public void Write(int value) => BinaryPrimitives.WriteInt32LittleEndian(Alloc(4), value);

    public void Write(long value) => BinaryPrimitives.WriteInt64LittleEndian(Alloc(8), value);

#if NETFRAMEWORK
    public void Write(float value) => BitConverter.GetBytes(value).CopyTo(Alloc(4));

    public void Write(double value) => BitConverter.GetBytes(value).CopyTo(Alloc(8));
#else
    public void Write(float value) => BinaryPrimitives.WriteSingleLittleEndian(Alloc(4), value);

    public void Write(double value) => BinaryPrimitives.WriteDoubleLittleEndian(Alloc(8), value);
#endif

    /// <summary>Length in UTF-16 units (-1 for null), then the characters.</summary>
    public void Write(string value)
    {
      if (value == null)
      {
        Write(-1);
        return;
      }
      Write(value.Length);
      Encoding.Unicode.GetBytes(value, Alloc(value.Length * 2));
    }

    public byte[] ToArray() => myData.AsSpan(0, Count).ToArray();
  }
}
