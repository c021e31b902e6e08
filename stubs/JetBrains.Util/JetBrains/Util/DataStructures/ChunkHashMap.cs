// Stands in for the platform's hash map stored in chunks; a plain dictionary here.
using System.Collections.Generic;

namespace JetBrains.Util.DataStructures
{
  public class ChunkHashMap<TKey, TValue>
  {
    private readonly Dictionary<TKey, TValue> myItems = new Dictionary<TKey, TValue>();

    public bool TryGetValue(TKey key, out TValue value) => myItems.TryGetValue(key, out value);

    public void Add(TKey key, TValue value) => myItems.Add(key, value);
  }
}
