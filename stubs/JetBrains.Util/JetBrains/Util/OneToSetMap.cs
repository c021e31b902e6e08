// Stands in for the platform's map from a key to a set of values.
using System.Collections.Generic;

namespace JetBrains.Util;

public class OneToSetMap<TKey, TValue> where TKey : notnull
{
  private readonly Dictionary<TKey, HashSet<TValue>> myMap = new();

  /// <summary>The values of the key; an empty set when there are none.</summary>
  public ISet<TValue> this[TKey key] => myMap.TryGetValue(key, out var values) ? values : new HashSet<TValue>();

  public ICollection<TKey> Keys => myMap.Keys;

  /// <summary>The number of keys.</summary>
  public int Count => myMap.Count;

  public bool ContainsKey(TKey key) => myMap.ContainsKey(key);

  public bool Add(TKey key, TValue value)
  {
    if (!myMap.TryGetValue(key, out var values)) myMap[key] = values = new HashSet<TValue>();
    return values.Add(value);
  }

  public void AddRange(TKey key, IEnumerable<TValue> values)
  {
    foreach (var value in values) Add(key, value);
  }

  public bool Remove(TKey key, TValue value)
  {
    if (!myMap.TryGetValue(key, out var values) || !values.Remove(value)) return false;
    if (values.Count == 0) myMap.Remove(key);
    return true;
  }

  public bool RemoveKey(TKey key) => myMap.Remove(key);

  public ISet<TValue> GetValuesSafe(TKey key) => myMap.TryGetValue(key, out var values) ? new HashSet<TValue>(values) : new HashSet<TValue>();

  public void Clear() => myMap.Clear();

  public Dictionary<TKey, HashSet<TValue>>.Enumerator GetEnumerator() => myMap.GetEnumerator();
}
