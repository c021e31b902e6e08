// Stands in for the platform's collection helpers: ordering and views of a collection.
using System;
using System.Collections.Generic;
using System.Linq;

namespace JetBrains.Util;

public static class EnumerableCollectionEx
{
  public static IOrderedEnumerable<T> OrderBy<T>(this IEnumerable<T> items) => items.OrderBy(item => item);

  public static ICollection<T> AsCollection<T>(this IEnumerable<T> items) => items as ICollection<T> ?? items.ToList();

  public static List<T> AsList<T>(this IEnumerable<T> items) => items as List<T> ?? items.ToList();

  public static TValue GetOrCreateValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TValue> create)
  {
    if (!dictionary.TryGetValue(key, out var value)) dictionary[key] = value = create();
    return value;
  }

  public static List<TResult> ToList<T, TResult>(this IEnumerable<T> items, Func<T, TResult> selector) => items.Select(selector).ToList();
}
