// Stand-in for the platform's collection helpers.
using System;
using System.Collections.Generic;

namespace JetBrains.Util
{
  public static class CollectionUtil
  {
    public static bool IsNullOrEmpty<T>(this IReadOnlyCollection<T>? collection) => collection == null || collection.Count == 0;

    public static bool IsEmpty<T>(this ICollection<T> collection) => collection.Count == 0;

    /// <summary>Removes the items that match; returns how many went.</summary>
    public static int RemoveAll<T>(this ICollection<T> collection, Func<T, bool> match)
    {
      var removed = 0;
      foreach (var item in System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(collection, match)))
        if (collection.Remove(item)) removed++;
      return removed;
    }

    public static IEnumerable<T> EmptyIfNull<T>(this IEnumerable<T>? items) => items ?? System.Linq.Enumerable.Empty<T>();

    public static System.Collections.Immutable.ImmutableArray<T> EmptyIfNull<T>(this System.Collections.Immutable.ImmutableArray<T> items) => items.IsDefault ? System.Collections.Immutable.ImmutableArray<T>.Empty : items;

    public static T[] AsArray<T>(this IEnumerable<T> items) => items as T[] ?? System.Linq.Enumerable.ToArray(items);

    public static void RemoveRange<T>(this ICollection<T> collection, IEnumerable<T> items)
    {
      foreach (var item in items)
        collection.Remove(item);
    }

    public static IReadOnlyList<T> ToIReadOnlyList<T>(this IEnumerable<T> items) => System.Linq.Enumerable.ToList(items);

    /// <summary>The items as a list: the same object when it already is one.</summary>
    public static IList<T> AsIList<T>(this IEnumerable<T> items) => items as IList<T> ?? System.Linq.Enumerable.ToList(items);
  }
}
