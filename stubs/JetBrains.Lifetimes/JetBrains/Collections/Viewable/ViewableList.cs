// Stands in for the viewable-collections library's ViewableList: a list that fires each change; a new watcher first sees every item as added.
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Lifetimes;

namespace JetBrains.Collections.Viewable
{
  public class ViewableList<T> : IViewableList<T>
  {
    private readonly List<T> myItems = new List<T>();
    private readonly Signal<ListEvent<T>> myChange = new Signal<ListEvent<T>>();

    public void Advise(Lifetime lifetime, Action<ListEvent<T>> handler)
    {
      if (lifetime.IsNotAlive) return;
      myChange.Advise(lifetime, handler);
      for (var i = 0; i < myItems.Count; i++)
        handler(new ListEvent<T>(AddUpdateRemove.Add, i, default, myItems[i]));
    }

    public T this[int index]
    {
      get => myItems[index];
      set
      {
        var old = myItems[index];
        if (EqualityComparer<T>.Default.Equals(old, value)) return;
        myItems[index] = value;
        myChange.Fire(new ListEvent<T>(AddUpdateRemove.Update, index, old, value));
      }
    }

    public int Count => myItems.Count;

    public bool IsReadOnly => false;

    public void Add(T item) => Insert(myItems.Count, item);

    /// <summary>Adds the item for as long as the lifetime lives.</summary>
    public void Add(Lifetime lifetime, T item) => CollectionEx.Add(this, lifetime, item);

    public void Insert(int index, T item)
    {
      myItems.Insert(index, item);
      myChange.Fire(new ListEvent<T>(AddUpdateRemove.Add, index, default, item));
    }

    public void RemoveAt(int index)
    {
      var old = myItems[index];
      myItems.RemoveAt(index);
      myChange.Fire(new ListEvent<T>(AddUpdateRemove.Remove, index, old, default));
    }

    public bool Remove(T item)
    {
      var index = myItems.IndexOf(item);
      if (index < 0) return false;
      RemoveAt(index);
      return true;
    }

    public void Clear()
    {
      for (var i = myItems.Count - 1; i >= 0; i--) RemoveAt(i);
    }

    public int IndexOf(T item) => myItems.IndexOf(item);

    public bool Contains(T item) => myItems.Contains(item);

    public void CopyTo(T[] array, int arrayIndex) => myItems.CopyTo(array, arrayIndex);

    public IEnumerator<T> GetEnumerator() => myItems.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
