// Stand-in for the host metadata reader's readers of binary data: a reader over a stream that stays open.
using System.IO;
using System.Text;

namespace JetBrains.Metadata.Utils
{
  public static class BinaryReaders
  {
    public static BinaryReader FromStream(Stream stream) => new BinaryReader(stream, Encoding.UTF8, true);

    public static IBinaryReader FromStream(Stream stream, int bufferSize) => new StreamBinaryReader(stream, bufferSize);
  }
}
