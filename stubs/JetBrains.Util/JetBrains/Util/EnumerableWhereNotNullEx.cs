// Stands in for the platform's collection helper that skips nulls.
using System.Collections.Generic;
using System.Linq;

namespace JetBrains.Util
{
  public static class EnumerableWhereNotNullEx
  {
    public static ICollection<T> WhereNotNull<T>(this ICollection<T> items) => items.Where(i => i != null).ToList();

    public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T> items) => items.Where(i => i != null);
  }
}
