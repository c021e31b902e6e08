// Stands in for the platform's persistent sorted map: a sorted key-value map kept in a file.
using System.Collections.Generic;

namespace JetBrains.Application.PersistentMap
{
  public interface IPersistentSortedMap<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
  {
    TValue this[TKey key] { get; set; }
    bool TryGetValue(TKey key, out TValue value);
    bool ContainsKey(TKey key);
    bool Remove(TKey key);
    int Count { get; }
    void Flush();
  }
}
