// Stands in for the utility library's direct-mapped cache: a fixed number of slots, a key goes to the slot its hash picks and evicts what was there.
using System;
using System.Collections.Generic;

namespace JetBrains.Util.Caches;

public sealed class DirectMappedCache<TKey, TValue>
{
  private sealed record Entry(TKey Key, TValue Value);

  private readonly Entry?[] mySlots;

  public DirectMappedCache(int size) => mySlots = new Entry?[size];

  public TValue GetOrCreate<TState>(TKey key, TState state, Func<TKey, TState, TValue> factory)
  {
    var slot = (int)((uint)EqualityComparer<TKey>.Default.GetHashCode(key!) % (uint)mySlots.Length);
    var entry = mySlots[slot];
    if (entry != null && EqualityComparer<TKey>.Default.Equals(entry.Key, key)) return entry.Value;
    var value = factory(key, state);
    mySlots[slot] = new Entry(key, value);
    return value;
  }
}
