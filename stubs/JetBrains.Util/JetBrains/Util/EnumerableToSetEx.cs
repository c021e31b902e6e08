// Stands in for the platform's collection helper that gathers a sequence into a set.
using System.Collections.Generic;

namespace JetBrains.Util;

public static class EnumerableToSetEx
{
  public static ISet<T> ToSet<T>(this IEnumerable<T> items) => new HashSet<T>(items);
}
