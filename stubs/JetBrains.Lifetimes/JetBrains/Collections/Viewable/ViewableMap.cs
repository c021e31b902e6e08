// Stands in for the viewable-collections library's ViewableMap: a dictionary that fires each change; a new watcher first sees every entry as added.
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Lifetimes;

namespace JetBrains.Collections.Viewable
{
  public class ViewableMap<TK, TV> : IViewableMap<TK, TV>
  {
    private readonly Dictionary<TK, TV> myItems = new Dictionary<TK, TV>();
    private readonly Signal<MapEvent<TK, TV>> myChange = new Signal<MapEvent<TK, TV>>();

    public void Advise(Lifetime lifetime, Action<MapEvent<TK, TV>> handler)
    {
      if (lifetime.IsNotAlive) return;
      myChange.Advise(lifetime, handler);
      foreach (var item in new List<KeyValuePair<TK, TV>>(myItems))
        handler(new MapEvent<TK, TV>(AddUpdateRemove.Add, item.Key, default, item.Value));
    }

    public TV this[TK key]
    {
      get => myItems[key];
      set
      {
        if (myItems.TryGetValue(key, out var old))
        {
          if (EqualityComparer<TV>.Default.Equals(old, value)) return;
          myItems[key] = value;
          myChange.Fire(new MapEvent<TK, TV>(AddUpdateRemove.Update, key, old, value));
        }
        else
        {
          myItems[key] = value;
          myChange.Fire(new MapEvent<TK, TV>(AddUpdateRemove.Add, key, default, value));
        }
      }
    }

    public ICollection<TK> Keys => myItems.Keys;

    public ICollection<TV> Values => myItems.Values;

    public int Count => myItems.Count;

    public bool IsReadOnly => false;

    public void Add(TK key, TV value)
    {
      if (myItems.ContainsKey(key)) throw new ArgumentException($"Key {key} is already in the map");
      this[key] = value;
    }

    public bool Remove(TK key)
    {
      if (!myItems.Remove(key, out var old)) return false;
      myChange.Fire(new MapEvent<TK, TV>(AddUpdateRemove.Remove, key, old, default));
      return true;
    }

    public void Clear()
    {
      foreach (var key in new List<TK>(myItems.Keys)) Remove(key);
    }

    public bool ContainsKey(TK key) => myItems.ContainsKey(key);

    public bool TryGetValue(TK key, out TV value) => myItems.TryGetValue(key, out value);

    void ICollection<KeyValuePair<TK, TV>>.Add(KeyValuePair<TK, TV> item) => Add(item.Key, item.Value);

    bool ICollection<KeyValuePair<TK, TV>>.Contains(KeyValuePair<TK, TV> item) => ((ICollection<KeyValuePair<TK, TV>>)myItems).Contains(item);

    void ICollection<KeyValuePair<TK, TV>>.CopyTo(KeyValuePair<TK, TV>[] array, int arrayIndex) => ((ICollection<KeyValuePair<TK, TV>>)myItems).CopyTo(array, arrayIndex);

    bool ICollection<KeyValuePair<TK, TV>>.Remove(KeyValuePair<TK, TV> item) =>
      ((ICollection<KeyValuePair<TK, TV>>)myItems).Contains(item) && Remove(item.Key);

    public IEnumerator<KeyValuePair<TK, TV>> GetEnumerator() => myItems.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
