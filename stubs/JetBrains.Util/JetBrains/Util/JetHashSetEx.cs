// Stand-in for the platform's helper that builds a hash set from a sequence.
using System;
using System.Collections.Generic;
using System.Linq;

namespace JetBrains.Util
{
  public static class JetHashSetEx
  {
    public static JetHashSet<T> ToJetHashSet<T>(this IEnumerable<T> items) => new JetHashSet<T>(items);

    public static HashSet<TKey> ToJetHashSet<T, TKey>(this IEnumerable<T> items, Func<T, TKey> key) =>
      new HashSet<TKey>(items.Select(key));
  }
}
