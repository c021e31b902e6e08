// Stand-in for the platform's helper that joins strings with a separator.
using System.Collections.Generic;

namespace JetBrains.Util
{
  public static class EnumerableJoinEx
  {
    public static string Join(this IEnumerable<string> items, string separator) => string.Join(separator, items);
  }
}
