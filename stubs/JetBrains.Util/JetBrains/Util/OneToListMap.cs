// Stands in for the platform's map from a key to a list of values, in the order added.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace JetBrains.Util;

public class OneToListMap<TKey, TValue> : IEnumerable<KeyValuePair<TKey, IList<TValue>>> where TKey : notnull
{
  private readonly Dictionary<TKey, IList<TValue>> myMap;

  public OneToListMap() => myMap = new();

  /// <summary>Keys equal under the comparer share one list.</summary>
  public OneToListMap(IEqualityComparer<TKey> comparer) => myMap = new(comparer);

  public ICollection<TKey> Keys => myMap.Keys;

  /// <summary>The values of the key; an empty list when there are none.</summary>
  public IList<TValue> this[TKey key] => myMap.TryGetValue(key, out var values) ? values : new List<TValue>();

  /// <summary>All values of all keys.</summary>
  public IEnumerable<TValue> Values => myMap.Values.SelectMany(values => values);

  public int Count => myMap.Count;

  public IList<TValue> GetValuesSafe(TKey key) => this[key];

  public IReadOnlyCollection<TValue> GetValuesCollection(TKey key) => (IReadOnlyCollection<TValue>) this[key];

  public void AddValueRange(TKey key, IEnumerable<TValue> values)
  {
    if (!myMap.TryGetValue(key, out var list)) myMap[key] = list = new List<TValue>();
    foreach (var value in values) list.Add(value);
  }

  public void Add(TKey key, TValue value) => AddValueRange(key, new[] { value });

  public bool TryGetValues(TKey key, out IList<TValue> values) => myMap.TryGetValue(key, out values);

  public IEnumerator<KeyValuePair<TKey, IList<TValue>>> GetEnumerator() => myMap.GetEnumerator();

  IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
