// Stand-in for the platform's live collection over a given collection (a set keeps each item once): it tells its subscribers of each item added or removed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace JetBrains.DataFlow
{
  public class CollectionEvents<T> : ICollectionEvents<T>, ISource<AddRemoveEventArgs<T>>
  {
    private readonly ICollection<T> myItems;
    protected readonly Signal<AddRemoveEventArgs<T>> Changes = new Signal<AddRemoveEventArgs<T>>();

    public CollectionEvents(string id, ICollection<T> items, bool isThreadSafe = true)
    {
      Id = id;
      myItems = items;
    }

    public CollectionEvents(string id) : this(id, new List<T>())
    {
    }

    public string Id { get; }
    public ISource<AddRemoveEventArgs<T>> AddRemove => this;

    public void Advise(Lifetime lifetime, Action<AddRemoveEventArgs<T>> handler)
    {
      Changes.Advise(lifetime, handler);
      foreach (var item in ToArray()) handler(new AddRemoveEventArgs<T>(DataFlow.AddRemove.Add, item, true));
    }

    public T[] ToArray() { lock (myItems) return myItems.ToArray(); }

    public int Count { get { lock (myItems) return myItems.Count; } }
    public bool IsReadOnly => false;

    public void Add(T item)
    {
      lock (myItems)
      {
        var count = myItems.Count;
        myItems.Add(item);
        if (myItems.Count == count) return;
      }
      Changes.Fire(new AddRemoveEventArgs<T>(DataFlow.AddRemove.Add, item));
    }

    public bool Remove(T item)
    {
      lock (myItems)
        if (!myItems.Remove(item)) return false;
      Changes.Fire(new AddRemoveEventArgs<T>(DataFlow.AddRemove.Remove, item));
      return true;
    }

    public void Clear()
    {
      foreach (var item in ToArray()) Remove(item);
    }

    public bool Contains(T item) { lock (myItems) return myItems.Contains(item); }
    public void CopyTo(T[] array, int arrayIndex) => ToArray().CopyTo(array, arrayIndex);
    public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>) ToArray()).GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
