// Stands in for the utility library's first match of a sequence of values, or null.
using System;
using System.Collections.Generic;

namespace JetBrains.Util
{
  public static class EnumerableFirstOrNullEx
  {
    public static T? FirstOrNull<T>(this IEnumerable<T> source, Func<T, bool> predicate) where T : struct
    {
      foreach (var item in source)
        if (predicate(item))
          return item;
      return null;
    }
  }
}
