// Stand-in for the platform's helpers that find a maximum or an index without failing on an empty sequence.
using System;
using System.Collections.Generic;
using System.Linq;

namespace JetBrains.Util
{
  public static class EnumerableMaxSafeEx
  {
    // The largest value, or the type's default when there are none.
    public static int MaxSafe<T>(this IEnumerable<T> items, Func<T, int> selector) => items.Select(selector).DefaultIfEmpty().Max();

    // The index of the first item that matches, -1 when none does.
    public static int IndexWhere<T>(this IEnumerable<T> items, Func<T, bool> predicate)
    {
      var index = 0;
      foreach (var item in items)
      {
        if (predicate(item)) return index;
        index++;
      }
      return -1;
    }
  }
}
