// Stand-in for the platform's sequence helpers that skip nulls, pick distinct items by key, and test for emptiness.
using System;
using System.Collections.Generic;
using System.Linq;

namespace JetBrains.Util
{
  public static class EnumerableNotNullEx
  {
    /// <summary>The first item that is not null; null when there is none.</summary>
    public static T FirstNotNull<T>(this IEnumerable<T> items) where T : class => items.FirstOrDefault(x => x != null);

    /// <summary>The selected values that are not null.</summary>
    public static IEnumerable<TResult> SelectNotNull<T, TResult>(this IEnumerable<T> items, Func<T, TResult> selector) where TResult : class =>
      items.Select(selector).Where(x => x != null);

    /// <summary>The first item of each key, in order.</summary>
    public static IEnumerable<T> Distinct<T, TKey>(this IEnumerable<T> items, Func<T, TKey> keySelector) => items.DistinctBy(keySelector);

    public static bool IsNullOrEmpty<T>(this IEnumerable<T> items) => items == null || !items.Any();

    public static T[] ToArray<T>(this ICollection<T> items)
    {
      var result = new T[items.Count];
      items.CopyTo(result, 0);
      return result;
    }
  }
}
