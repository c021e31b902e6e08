// Stand-in for the platform's collection helper that adds a sequence to any collection.
using System.Collections.Generic;

namespace JetBrains.Util
{
  public static class CollectionAddRangeEx
  {
    // Items of any type the collection takes, so that where NuGet's AddRange is imported too this one is the better fit.
    public static void AddRange<T, TItem>(this ICollection<T> collection, IEnumerable<TItem> items) where TItem : T
    {
      foreach (var item in items) collection.Add(item);
    }
  }
}
