using System;
using System.Collections.Generic;

namespace Debugger.Common.Utils
{
  /// <summary>Collection helpers of the debugger's engines.</summary>
  public static class CollectionUtil
  {
    public static T[] WrapInArray<T>(this T item) => new[] { item };

    /// <summary>The item with the least key; the first such on a tie, default for no items.</summary>
    public static T TakeMin<T>(this IEnumerable<T> items, Func<T, int> key)
    {
      var min = default(T);
      var least = int.MaxValue;
      var any = false;
      foreach (var item in items)
      {
        var value = key(item);
        if (any && value >= least) continue;
        (min, least, any) = (item, value, true);
      }
      return min;
    }
  }
}
