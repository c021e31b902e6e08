// Stand-in for the platform's emptiness and lookup helpers for strings and collections.
using System.Collections.Generic;
using System.Linq;

namespace JetBrains.Util
{
  public static class CollectionIsEmptyEx
  {
    /// <summary>The first key holding the value, or the default.</summary>
    public static TKey FindKey<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TValue value) =>
      dictionary.FirstOrDefault(p => EqualityComparer<TValue>.Default.Equals(p.Value, value)).Key;
  }
}
