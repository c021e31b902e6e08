// Stands in for the platform's deconstruction of a group into its key and its items.
using System.Collections.Generic;
using System.Linq;

namespace JetBrains.Util;

public static class GroupingDeconstructEx
{
  public static void Deconstruct<TKey, TElement>(this IGrouping<TKey, TElement> grouping, out TKey key, out IEnumerable<TElement> elements)
  {
    key = grouping.Key;
    elements = grouping;
  }
}
