// Stand-in for the platform's stream helper that reads a whole stream into an array.
using System.IO;

namespace JetBrains.Util
{
  public static class StreamUtil
  {
    /// <summary>All bytes from the stream's start, whatever its position.</summary>
    public static byte[] ToByteArray(this Stream stream)
    {
      if (stream.CanSeek)
        stream.Position = 0;
      using var copy = new MemoryStream();
      stream.CopyTo(copy);
      return copy.ToArray();
    }
  }
}
