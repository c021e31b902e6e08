// Stand-in for the platform's live list: a list that tells its subscribers of each item added or removed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace JetBrains.DataFlow
{
  public class ListEvents<T> : IListEvents<T>, ISource<AddRemoveEventArgs<T>>
  {
    private readonly List<T> myItems = new List<T>();
    private readonly Signal<AddRemoveEventArgs<T>> myChanges = new Signal<AddRemoveEventArgs<T>>();

    public ListEvents(string id, bool isThreadSafe = true) => Id = id;

    public ListEvents(Lifetime lifetime, string id) : this(id)
    {
      lifetime.OnTermination(Clear);
    }

    public string Id { get; }
    public ISource<AddRemoveEventArgs<T>> AddRemove => this;

    public void Advise(Lifetime lifetime, Action<AddRemoveEventArgs<T>> handler)
    {
      myChanges.Advise(lifetime, handler);
      foreach (var item in ToArray()) handler(new AddRemoveEventArgs<T>(DataFlow.AddRemove.Add, item, true));
    }

    public T[] ToArray() { lock (myItems) return myItems.ToArray(); }

    public T this[int index]
    {
      get { lock (myItems) return myItems[index]; }
      set { RemoveAt(index); Insert(index, value); }
    }

    public int Count { get { lock (myItems) return myItems.Count; } }
    public bool IsReadOnly => false;
    public void Add(T item) => Insert(Count, item);

    public void Insert(int index, T item)
    {
      lock (myItems) myItems.Insert(index, item);
      myChanges.Fire(new AddRemoveEventArgs<T>(DataFlow.AddRemove.Add, item));
    }

    public bool Remove(T item)
    {
      lock (myItems)
        if (!myItems.Remove(item)) return false;
      myChanges.Fire(new AddRemoveEventArgs<T>(DataFlow.AddRemove.Remove, item));
      return true;
    }

    public void RemoveAt(int index) => Remove(this[index]);

    /// <summary>
    /// The item's index in the list sorted by the comparison, or the bitwise complement of where it would go.
    /// </summary>
    public int BinarySearch(T item, Comparison<T> compare)
    {
      lock (myItems) return myItems.BinarySearch(item, Comparer<T>.Create(compare));
    }

    public int RemoveAll(Predicate<T> match)
    {
      var removed = ToArray().Where(item => match(item)).ToList();
      foreach (var item in removed) Remove(item);
      return removed.Count;
    }

    public void Clear()
    {
      foreach (var item in ToArray()) Remove(item);
    }

    public bool Contains(T item) { lock (myItems) return myItems.Contains(item); }
    public int IndexOf(T item) { lock (myItems) return myItems.IndexOf(item); }
    public void CopyTo(T[] array, int arrayIndex) => ToArray().CopyTo(array, arrayIndex);
    public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>) ToArray()).GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
