// Stand-in for the platform's stream helpers.
using System.IO;

namespace JetBrains.Extension
{
  public static class StreamEx
  {
    /// <summary>All bytes from the stream's start, whatever its position.</summary>
    public static byte[] ReadAllBytes(this Stream stream)
    {
      stream.Position = 0;
      using var copy = new MemoryStream();
      stream.CopyTo(copy);
      return copy.ToArray();
    }
  }
}
