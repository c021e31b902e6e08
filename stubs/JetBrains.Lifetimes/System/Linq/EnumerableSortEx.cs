// Stands in for the collections library's sorted copy of a sequence, which its callers reach through System.Linq.
using System.Collections.Generic;

namespace System.Linq
{
  public static class EnumerableSortEx
  {
    /// <summary>The items in the comparison's order, as a new list; equal items keep their order.</summary>
    public static List<T> Sort<T>(this IEnumerable<T> source, Comparison<T> comparison)
    {
      var index = 0;
      var keys = new List<(T item, int index)>();
      foreach (var item in source)
        keys.Add((item, index++));
      keys.Sort((a, b) => comparison(a.item, b.item) is var c && c != 0 ? c : a.index.CompareTo(b.index));
      return keys.ConvertAll(x => x.item);
    }
  }
}
