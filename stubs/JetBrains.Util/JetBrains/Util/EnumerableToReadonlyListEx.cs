// Stand-in for the platform's copy of a sequence into a read-only list.
using System.Collections.Generic;
using System.Linq;

namespace JetBrains.Util
{
  public static class EnumerableToReadonlyListEx
  {
    public static IReadOnlyList<T> ToReadonlyList<T>(this IEnumerable<T> source) => source.ToList();
  }
}
