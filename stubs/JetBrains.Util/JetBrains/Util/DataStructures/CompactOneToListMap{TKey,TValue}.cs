// Stand-in for the platform's compact one-to-many map: each key holds a list of values in insertion order.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace JetBrains.Util.DataStructures
{
  public class CompactOneToListMap<TKey, TValue> : IEnumerable<KeyValuePair<TKey, IList<TValue>>>
  {
    private readonly Dictionary<TKey, IList<TValue>> myMap;

    public CompactOneToListMap() => myMap = new Dictionary<TKey, IList<TValue>>();

    public CompactOneToListMap(IEqualityComparer<TKey> comparer) => myMap = new Dictionary<TKey, IList<TValue>>(comparer);

    /// <summary>The values of the key; empty when it has none.</summary>
    public IList<TValue> this[TKey key] => myMap.TryGetValue(key, out var values) ? values : new List<TValue>();

    public bool ContainsKey(TKey key) => myMap.ContainsKey(key);

    public void AddValue(TKey key, TValue value)
    {
      if (!myMap.TryGetValue(key, out var values)) myMap[key] = values = new List<TValue>();
      values.Add(value);
    }

    public IEnumerable<TValue> EnumerateAllValues() => myMap.Values.SelectMany(v => v);

    public IEnumerator<KeyValuePair<TKey, IList<TValue>>> GetEnumerator() => myMap.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
