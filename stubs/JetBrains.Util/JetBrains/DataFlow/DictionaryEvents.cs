// Stands in for the data-flow library's live dictionary whose subscribers see entries added and removed; with item errors suppressed, adding a present key is ignored.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Collections.Viewable;

namespace JetBrains.DataFlow;

public class DictionaryEvents<TKey, TValue> : IDictionary<TKey, TValue>, IReadOnlyDictionary<TKey, TValue> where TKey : notnull
{
  private readonly Dictionary<TKey, TValue> myItems = new();
  private readonly JetBrains.Collections.Viewable.Signal<AddRemoveEventArgs<KeyValuePair<TKey, TValue>>> myChanges = new();

  public DictionaryEvents(string id) => Id = id;

  public string Id { get; }

  public bool SuppressItemErrors { get; set; }

  public ISource<AddRemoveEventArgs<KeyValuePair<TKey, TValue>>> AddRemove => myChanges;

  public void Add(TKey key, TValue value)
  {
    lock (myItems)
    {
      if (SuppressItemErrors && myItems.ContainsKey(key)) return;
      myItems.Add(key, value);
    }
    myChanges.Fire(new AddRemoveEventArgs<KeyValuePair<TKey, TValue>>(DataFlow.AddRemove.Add, new(key, value)));
  }

  public bool Remove(TKey key)
  {
    TValue value;
    lock (myItems)
      if (!myItems.Remove(key, out value!)) return false;
    myChanges.Fire(new AddRemoveEventArgs<KeyValuePair<TKey, TValue>>(DataFlow.AddRemove.Remove, new(key, value)));
    return true;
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

  public bool ContainsKey(TKey key) { lock (myItems) return myItems.ContainsKey(key); }

  public bool TryGetValue(TKey key, out TValue value) { lock (myItems) return myItems.TryGetValue(key, out value!); }

  public ICollection<TKey> Keys { get { lock (myItems) return myItems.Keys.ToList(); } }

  public ICollection<TValue> Values { get { lock (myItems) return myItems.Values.ToList(); } }

  IEnumerable<TKey> IReadOnlyDictionary<TKey, TValue>.Keys => Keys;

  IEnumerable<TValue> IReadOnlyDictionary<TKey, TValue>.Values => Values;

  public int Count { get { lock (myItems) return myItems.Count; } }

  public bool IsReadOnly => false;

  public void Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);

  public void Clear()
  {
    foreach (var key in Keys) Remove(key);
  }

  public bool Contains(KeyValuePair<TKey, TValue> item) => TryGetValue(item.Key, out var value) && Equals(value, item.Value);

  public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) { lock (myItems) ((ICollection<KeyValuePair<TKey, TValue>>) myItems).CopyTo(array, arrayIndex); }

  public bool Remove(KeyValuePair<TKey, TValue> item) => Remove(item.Key);

  public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() { lock (myItems) return myItems.ToList().GetEnumerator(); }

  IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
