// Stands in for the profiler libraries' 64-bit hashes (FNV-1a) of bytes and strings, and their combination.
using System.Text;

namespace JetBrains.Common.Util.Metadata.LowLevelMetadata.Hashes;

public static class HashEx
{
  private const long Offset = unchecked((long) 14695981039346656037UL);
  private const long Prime = 1099511628211L;

  public static long ComputeHash(byte[] bytes)
  {
    var hash = Offset;
    foreach (var b in bytes)
      hash = unchecked((hash ^ b) * Prime);
    return hash;
  }

  public static long ComputeStringHash(this string value) => ComputeHash(Encoding.UTF8.GetBytes(value ?? string.Empty));

  public static long AddHash(this long hash, long other) => unchecked(hash * Prime ^ other);
}
