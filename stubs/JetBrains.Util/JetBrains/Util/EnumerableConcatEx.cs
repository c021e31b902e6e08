// Stand-in for the platform's sequence helper that appends one item.
using System.Collections.Generic;

namespace JetBrains.Util
{
  public static class EnumerableConcatEx
  {
    public static IEnumerable<T> Concat<T>(this IEnumerable<T> items, T item)
    {
      foreach (var x in items) yield return x;
      yield return item;
    }
  }
}
