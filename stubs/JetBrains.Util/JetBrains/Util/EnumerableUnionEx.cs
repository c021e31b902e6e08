// Stand-in for the platform's sequence helper that adds one item unless the sequence holds it already.
using System.Collections.Generic;
using System.Linq;

namespace JetBrains.Util
{
  public static class EnumerableUnionEx
  {
    public static IEnumerable<T> Union<T>(this IEnumerable<T> items, T item) => items.Union(new[] { item });
  }
}
