using System.IO;

namespace Mono.Debugging.Soft.Packets
{
  /// <summary>
  /// Writes a reply packet: the 11-byte header (length, id, flags, error code) and then the data;
  /// the length is filled in as the data grows.
  /// </summary>
  public sealed class ReplyPacketWriter : SoftPacketWriter
  {
    private readonly MemoryStream myStream;

    public ReplyPacketWriter(uint id, byte flags, ushort errorCode) : this(new MemoryStream())
    {
      WriteInt32(CommandPacket.HeaderLength);
      WriteInt32((int) id);
      WriteByte(flags);
      WriteUInt16(errorCode);
    }

    private ReplyPacketWriter(MemoryStream stream) : base(stream) => myStream = stream;

    public new void WriteBytes(byte[] bytes, int offset, int count)
    {
      base.WriteBytes(bytes, offset, count);
      var position = myStream.Position;
      myStream.Position = 0;
      WriteInt32(Length);
      myStream.Position = position;
    }

    public override void Dispose() => myStream.Dispose();
  }
}
