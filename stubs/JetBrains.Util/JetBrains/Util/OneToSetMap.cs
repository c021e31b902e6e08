// Stands in for the platform's map from a key to a set of values.
using System.Collections.Generic;

namespace JetBrains.Util;

public class OneToSetMap<TKey, TValue> where TKey : notnull
{
  private readonly Dictionary<TKey, HashSet<TValue>> myMap = new();

  /// <summary>The values of the key; an empty set when there are none.</summary>
  public ICollection<TValue> this[TKey key] => myMap.TryGetValue(key, out var values) ? values : new HashSet<TValue>();

  public bool Add(TKey key, TValue value)
  {
    if (!myMap.TryGetValue(key, out var values)) myMap[key] = values = new HashSet<TValue>();
    return values.Add(value);
  }

  public bool Remove(TKey key, TValue value)
  {
    if (!myMap.TryGetValue(key, out var values) || !values.Remove(value)) return false;
    if (values.Count == 0) myMap.Remove(key);
    return true;
  }

  public ISet<TValue> GetValuesSafe(TKey key) => myMap.TryGetValue(key, out var values) ? new HashSet<TValue>(values) : new HashSet<TValue>();

  public void Clear() => myMap.Clear();
}
