// Stands in for the profiler libraries' building of comparers: by a key, reversed, and with a tie-breaker.
using System;
using System.Collections.Generic;

namespace JetBrains.Common.Util;

public static class Comparer
{
  public static IComparer<T> Create<T, TKey>(Func<T, TKey> key) =>
    Comparer<T>.Create((x, y) => Comparer<TKey>.Default.Compare(key(x), key(y)));

  public static IComparer<T> Invert<T>(IComparer<T> comparer) => Comparer<T>.Create((x, y) => comparer.Compare(y, x));

  /// <summary>Items the first comparer finds equal are ordered by their keys.</summary>
  public static IComparer<T> ThenBy<T, TKey>(IComparer<T> comparer, Func<T, TKey> key, IComparer<TKey> keyComparer) =>
    Comparer<T>.Create((x, y) =>
    {
      var result = comparer.Compare(x, y);
      return result != 0 ? result : keyComparer.Compare(key(x), key(y));
    });
}
