// Stands in for the platform's collection helper telling whether a sequence holds exactly one item.
using System.Collections.Generic;
using System.Linq;

namespace JetBrains.Util;

public static class EnumerableIsSingleEx
{
  public static bool IsSingle<T>(this IEnumerable<T> items) => items.Take(2).Count() == 1;
}
