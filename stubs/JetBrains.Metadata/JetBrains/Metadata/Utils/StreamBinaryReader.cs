// Stand-in for the host metadata reader's binary reader over a stream: positions are the stream's, reads go through a buffer.
using System.IO;

namespace JetBrains.Metadata.Utils
{
  public sealed class StreamBinaryReader : IBinaryReader
  {
    private readonly BinaryReader myReader;

    public StreamBinaryReader(Stream stream, int bufferSize) =>
      myReader = new BinaryReader(new BufferedStream(stream, bufferSize), System.Text.Encoding.UTF8, true);

    public long Position
    {
      get => myReader.BaseStream.Position;
      set => myReader.BaseStream.Position = value;
    }

    public byte ReadByte() => myReader.ReadByte();
    public ushort ReadUInt16() => myReader.ReadUInt16();
    public uint ReadUInt32() => myReader.ReadUInt32();

    public byte[] ReadBytes(int count)
    {
      var bytes = myReader.ReadBytes(count);
      return bytes.Length == count ? bytes : throw new EndOfStreamException($"Read {bytes.Length} of {count} bytes");
    }
  }
}
