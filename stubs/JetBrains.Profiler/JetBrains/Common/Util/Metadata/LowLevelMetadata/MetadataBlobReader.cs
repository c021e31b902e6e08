// Stands in for the profiler libraries' reader of a metadata blob, front to back.
using System.Text;

namespace JetBrains.Common.Util.Metadata.LowLevelMetadata;

public class MetadataBlobReader
{
  private readonly byte[] myBytes;
  private int myPosition;

  public MetadataBlobReader(byte[] bytes) => myBytes = bytes;

  public int Length => myBytes.Length;

  public byte ReadByte() => myBytes[myPosition++];

  /// <summary>A serialized string: its compressed length, then its UTF-8 bytes; null when the length byte is 0xFF.</summary>
  public string ReadUtf8Constant()
  {
    int length = ReadByte();
    if (length == 0xFF)
      return null;
    if ((length & 0x80) != 0)
      length = (length & 0x40) == 0
        ? ((length & 0x3F) << 8) | ReadByte()
        : ((length & 0x1F) << 24) | (ReadByte() << 16) | (ReadByte() << 8) | ReadByte();
    var value = Encoding.UTF8.GetString(myBytes, myPosition, length);
    myPosition += length;
    return value;
  }
}
