// Stands in for the platform's view of a sequence as a set.
using System.Collections.Generic;

namespace JetBrains.Util
{
  public static class EnumerableAsSetEx
  {
    public static ISet<T> AsSet<T>(this IEnumerable<T> items) => items as ISet<T> ?? new HashSet<T>(items);
  }
}
