// Stands in for the collections library's content hash: a hash of a sequence's items in order, matching SequenceEqual.
using System.Collections.Generic;
using JetBrains.Lifetimes;

namespace JetBrains.Collections
{
  public static class CollectionEx
  {
    /// <summary>The dictionary's entries in the comparison's order.</summary>
    public static List<KeyValuePair<TKey, TValue>> Sort<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, System.Comparison<KeyValuePair<TKey, TValue>> comparison)
    {
      var list = new List<KeyValuePair<TKey, TValue>>(dictionary);
      list.Sort(comparison);
      return list;
    }

    public static int ContentHashCode<T>(this IEnumerable<T> items)
    {
      unchecked
      {
        var hash = 0;
        foreach (var item in items)
          hash = hash * 31 + (item == null ? 0 : EqualityComparer<T>.Default.GetHashCode(item));
        return hash;
      }
    }

    /// <summary>Adds the item for as long as the lifetime lives.</summary>
    public static void Add<T>(this ICollection<T> collection, Lifetime lifetime, T item) =>
      lifetime.Bracket(() => collection.Add(item), () => collection.Remove(item));
  }
}
