// Stand-in for the platform's live dictionary: tells its subscribers of each entry added or removed (a replaced value
// is a removal and an addition); a new subscriber first sees every present entry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace JetBrains.DataFlow
{
  public class DictionaryEvents<TKey, TValue> : IDictionaryEvents<TKey, TValue>, IReadOnlyDictionary<TKey, TValue>, ISource<AddRemoveEventArgs<KeyValuePair<TKey, TValue>>>
  {
    private readonly Dictionary<TKey, TValue> myItems = new Dictionary<TKey, TValue>();
    private readonly Signal<AddRemoveEventArgs<KeyValuePair<TKey, TValue>>> myChanges =
      new Signal<AddRemoveEventArgs<KeyValuePair<TKey, TValue>>>();

    public DictionaryEvents(string id) => Id = id;

    public DictionaryEvents(string id, IEqualityComparer<TKey> comparer) : this(id) => myItems = new Dictionary<TKey, TValue>(comparer);

    public string Id { get; }

    // When set, a subscriber's exception is not passed on to the one who changed the dictionary, and adding a present key is ignored.
    public bool SuppressItemErrors { get; set; }

    public ISource<AddRemoveEventArgs<KeyValuePair<TKey, TValue>>> AddRemove => this;

    public void Advise(Lifetime lifetime, Action<AddRemoveEventArgs<KeyValuePair<TKey, TValue>>> handler)
    {
      myChanges.Advise(lifetime, handler);
      foreach (var pair in Snapshot())
        handler(new AddRemoveEventArgs<KeyValuePair<TKey, TValue>>(DataFlow.AddRemove.Add, pair, true));
    }

    private KeyValuePair<TKey, TValue>[] Snapshot()
    {
      lock (myItems) return myItems.ToArray();
    }

    private void Fire(AddRemove action, TKey key, TValue value)
    {
      try
      {
        myChanges.Fire(new AddRemoveEventArgs<KeyValuePair<TKey, TValue>>(action, new KeyValuePair<TKey, TValue>(key, value)));
      }
      catch (Exception) when (SuppressItemErrors)
      {
      }
    }

    public TValue this[TKey key]
    {
      get { lock (myItems) return myItems[key]; }
      set
      {
        Remove(key);
        Add(key, value);
      }
    }

    public void Add(TKey key, TValue value)
    {
      lock (myItems)
      {
        if (SuppressItemErrors && myItems.ContainsKey(key)) return;
        myItems.Add(key, value);
      }
      Fire(DataFlow.AddRemove.Add, key, value);
    }

    public bool Remove(TKey key)
    {
      TValue value;
      lock (myItems)
        if (!myItems.Remove(key, out value)) return false;
      Fire(DataFlow.AddRemove.Remove, key, value);
      return true;
    }

    // Removes the entry when there is one; no error when there is none.
    public bool RemoveIfExist(TKey key) => Remove(key);

    // Removes the entry only when it holds this value.
    public bool RemoveIfExist(TKey key, TValue value) => TryGetValue(key, out var present) && Equals(present, value) && Remove(key);

    public bool TryGetValue(TKey key, out TValue value)
    {
      lock (myItems) return myItems.TryGetValue(key, out value);
    }

    public bool ContainsKey(TKey key)
    {
      lock (myItems) return myItems.ContainsKey(key);
    }

    public ICollection<TKey> Keys => Snapshot().Select(p => p.Key).ToList();
    public ICollection<TValue> Values => Snapshot().Select(p => p.Value).ToList();
    IEnumerable<TKey> IReadOnlyDictionary<TKey, TValue>.Keys => Keys;
    IEnumerable<TValue> IReadOnlyDictionary<TKey, TValue>.Values => Values;
    public int Count { get { lock (myItems) return myItems.Count; } }
    public bool IsReadOnly => false;

    public void Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);
    public bool Remove(KeyValuePair<TKey, TValue> item) => Contains(item) && Remove(item.Key);

    public void Clear()
    {
      foreach (var pair in Snapshot()) Remove(pair.Key);
    }

    public bool Contains(KeyValuePair<TKey, TValue> item) =>
      TryGetValue(item.Key, out var value) && EqualityComparer<TValue>.Default.Equals(value, item.Value);

    public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) => Snapshot().CopyTo(array, arrayIndex);
    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => ((IEnumerable<KeyValuePair<TKey, TValue>>) Snapshot()).GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
