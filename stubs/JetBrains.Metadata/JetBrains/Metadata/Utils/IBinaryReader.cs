// Stand-in for the host metadata reader's binary reader: little-endian reads at a settable position.
namespace JetBrains.Metadata.Utils
{
  public interface IBinaryReader
  {
    long Position { get; set; }
    byte ReadByte();
    ushort ReadUInt16();
    uint ReadUInt32();
    byte[] ReadBytes(int count);
  }
}
