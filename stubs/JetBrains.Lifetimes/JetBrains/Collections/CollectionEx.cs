// Stands in for the collections library's content hash: a hash of a sequence's items in order, matching SequenceEqual.
using System.Collections.Generic;
using JetBrains.Lifetimes;

namespace JetBrains.Collections
{
  public static class CollectionEx
  {
    /// <summary>The sum of unsigned 64-bit values, which the standard Sum lacks.</summary>
    public static ulong Sum<T>(this IEnumerable<T> source, System.Func<T, ulong> selector)
    {
      ulong sum = 0;
      foreach (var item in source)
        sum = checked(sum + selector(item));
      return sum;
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
