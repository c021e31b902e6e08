/*
 * Writes big-endian integers, raw bytes and length-prefixed UTF-8 strings straight to a stream the
 * caller owns. ReplyPacketWriter derives from it to patch its length field after each write, and
 * Length reports the whole stream's length, not only what this writer wrote.
 */
using System;
using System.IO;
using System.Text;

namespace Mono.Debugging.Soft.Packets
{
  /// <summary>Writes the soft debugger's big-endian wire values straight to its stream.</summary>
  public class SoftPacketWriter : IDisposable
  {
    private readonly Stream myStream;

    public SoftPacketWriter(Stream stream) => myStream = stream;

    /// <summary>
    /// Requires a seekable stream, and it counts every byte in the stream, including any written
    /// before this writer existed.
    /// </summary>
    public int Length => (int) myStream.Length;

    public void WriteByte(byte value) => myStream.WriteByte(value);

    public void WriteBytes(byte[] bytes, int offset, int count) => myStream.Write(bytes, offset, count);

    public void WriteInt32(int value)
    {
      var bytes = new byte[4];
      System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(bytes, value);
      WriteBytes(bytes, 0, 4);
    }

    public void WriteUInt16(ushort value)
    {
      var bytes = new byte[2];
      System.Buffers.Binary.BinaryPrimitives.WriteUInt16BigEndian(bytes, value);
      WriteBytes(bytes, 0, 2);
    }

    /// <summary>
    /// The prefix is the UTF-8 byte count, not the character count; for example "é" is written as
    /// length 2 followed by two bytes.
    /// </summary>
    public void WriteString(string value) => WriteByteArray(Encoding.UTF8.GetBytes(value), 0, Encoding.UTF8.GetByteCount(value));

    public void WriteByteArray(byte[] bytes, int offset, int count)
    {
      WriteInt32(count);
      WriteBytes(bytes, offset, count);
    }

    /// <summary>Copies what was written from the stream's start into the buffer.</summary>
    public void SaveTo(byte[] buffer, int offset, int count)
    {
      // The position is saved and restored, so later writes continue where they left off. If count
      // exceeds the stream's length, ReadExactly throws EndOfStreamException.
      var position = myStream.Position;
      myStream.Position = 0;
      myStream.ReadExactly(buffer, offset, count);
      myStream.Position = position;
    }

    /// <summary>
    /// Does nothing, so the stream stays with its caller; ReplyPacketWriter overrides this to
    /// dispose its own stream.
    /// </summary>
    public virtual void Dispose()
    {
    }
  }
}
