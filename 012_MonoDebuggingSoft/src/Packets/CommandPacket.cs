/*
 * Models one command packet of the soft-debugger wire format and converts it to and from bytes.
 * FromBytes reads the header with SoftPacketReader and keeps the remaining bytes as a
 * PackedPayload. ToBytes writes the header and the arguments with SoftPacketWriter into a fresh
 * buffer.
 */
using System;
using System.IO;
using Mono.Debugging.Soft.Packets.Commands;

namespace Mono.Debugging.Soft.Packets
{
  /// <summary>
  /// A command packet of the soft-debugger protocol: length (4), id (4), flags (1), command set (1),
  /// command (1), then the arguments, all big-endian.
  /// </summary>
  public struct CommandPacket
  {
    /// <summary>
    /// The header is 4 + 4 + 1 + 1 + 1 bytes, and the length field counts these bytes plus the
    /// arguments.
    /// </summary>
    public const int HeaderLength = 11;

    public CommandPacket(uint id, CommandSet commandSet, byte command, PackedPayload arguments)
    {
      Id = id;
      CommandSet = commandSet;
      Command = command;
      Arguments = arguments;
    }

    public uint Id { get; set; }
    public CommandSet CommandSet { get; set; }
    public byte Command { get; set; }
    public PackedPayload Arguments { get; set; }

    public static CommandPacket FromBytes(byte[] bytes, int offset, int count)
    {
      using var reader = new SoftPacketReader(new MemoryStream(bytes, offset, count));
      var length = reader.ReadInt32();
      // The stated length must cover at least the header and fit within count. For example, length
      // 15 with count 20 reads 4 argument bytes and leaves 5 bytes unread.
      if (length < HeaderLength || length > count) throw new ArgumentException($"Packet length {length} doesn't fit {count} bytes", nameof(bytes));
      var id = (uint) reader.ReadInt32();
      // The flags byte is read and dropped.
      reader.ReadByte();
      var commandSet = (CommandSet) reader.ReadByte();
      var command = reader.ReadByte();
      return new CommandPacket(id, commandSet, command, new PackedPayload(reader.ReadBytes(length - HeaderLength)));
    }

    public byte[] ToBytes()
    {
      using var stream = new MemoryStream();
      using var writer = new SoftPacketWriter(stream);
      writer.WriteInt32(HeaderLength + Arguments.Bytes.Length);
      writer.WriteInt32((int) Id);
      // Flags are always written as 0.
      writer.WriteByte(0);
      writer.WriteByte((byte) CommandSet);
      writer.WriteByte(Command);
      writer.WriteBytes(Arguments.Bytes, 0, Arguments.Bytes.Length);
      return stream.ToArray();
    }
  }
}
