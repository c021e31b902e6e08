/*
 * Reads big-endian values from a stream for the packet types and throws EndOfStreamException
 * whenever fewer bytes remain than were asked for.
 */
using System;
using System.IO;
using System.Text;

namespace Mono.Debugging.Soft.Packets
{
  /// <summary>Reads the soft debugger's big-endian wire values; strings and byte arrays carry a 4-byte length.</summary>
  public sealed class SoftPacketReader : IDisposable
  {
    private readonly BinaryReader myReader;

    /// <summary>
    /// leaveOpen keeps the stream open after Dispose, so the caller stays its owner.
    /// </summary>
    public SoftPacketReader(Stream stream) => myReader = new BinaryReader(stream, Encoding.UTF8, leaveOpen: true);

    public byte ReadByte() => myReader.ReadByte();

    public byte[] ReadBytes(int count)
    {
      var bytes = myReader.ReadBytes(count);
      if (bytes.Length != count) throw new EndOfStreamException($"{count} bytes expected, {bytes.Length} left");
      return bytes;
    }

    public int ReadInt32() => System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(ReadBytes(4));

    /// <summary>
    /// A string is a big-endian length followed by that many UTF-8 bytes. A negative length makes
    /// BinaryReader.ReadBytes throw ArgumentOutOfRangeException.
    /// </summary>
    public string ReadString() => Encoding.UTF8.GetString(ReadBytes(ReadInt32()));

    public void Dispose() => myReader.Dispose();
  }
}
