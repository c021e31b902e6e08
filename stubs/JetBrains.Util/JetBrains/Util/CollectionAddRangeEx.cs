// Stand-in for the platform's collection helper that adds a sequence to any collection.
using System.Collections.Generic;

namespace JetBrains.Util
{
  public static class CollectionAddRangeEx
  {
    public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
    {
      foreach (var item in items) collection.Add(item);
    }
  }
}
