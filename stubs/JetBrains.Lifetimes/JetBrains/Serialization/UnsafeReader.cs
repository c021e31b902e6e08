// Stands in for the serialization library's UnsafeReader: reads back what UnsafeWriter wrote.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;

namespace JetBrains.Serialization
{
  public class UnsafeReader
  {
    private readonly byte[] myData;
    private int myPosition;

    public UnsafeReader(byte[] data)
    {
      myData = data;
    }

    private ReadOnlySpan<byte> Take(int size)
    {
      if (size < 0 || myPosition + size > myData.Length)
        throw new EndOfStreamException($"Can't read {size} bytes at {myPosition} of {myData.Length}");
      var span = myData.AsSpan(myPosition, size);
      myPosition += size;
      return span;
    }

    public bool ReadBool() => ReadByte() != 0;

    public byte ReadByte() => Take(1)[0];

    public int ReadInt() => BinaryPrimitives.ReadInt32LittleEndian(Take(4));

    public long ReadLong() => BinaryPrimitives.ReadInt64LittleEndian(Take(8));

#if NETFRAMEWORK
    public float ReadFloat() => BitConverter.ToSingle(Take(4).ToArray(), 0);

    public double ReadDouble() => BitConverter.ToDouble(Take(8).ToArray(), 0);
#else
    public float ReadFloat() => BinaryPrimitives.ReadSingleLittleEndian(Take(4));

    public double ReadDouble() => BinaryPrimitives.ReadDoubleLittleEndian(Take(8));
#endif

    public string ReadString()
    {
      var length = ReadInt();
      return length < 0 ? null : Encoding.Unicode.GetString(Take(length * 2));
    }
  }
}
