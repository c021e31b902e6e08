// Stand-in for the platform's live list: a live collection over a list that tells its subscribers of each item added or removed.
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Lifetimes;

namespace JetBrains.DataFlow
{
  public class ListEvents<T> : CollectionEvents<T>, IListEvents<T>
  {
    private readonly List<T> myItems;

    public ListEvents(string id, bool isThreadSafe = true) : this(id, new List<T>())
    {
    }

    private ListEvents(string id, List<T> items) : base(id, items) => myItems = items;

    public ListEvents(Lifetime lifetime, string id) : this(id)
    {
      lifetime.OnTermination(Clear);
    }

    public T this[int index]
    {
      get { lock (myItems) return myItems[index]; }
      set { RemoveAt(index); Insert(index, value); }
    }

    public void Insert(int index, T item)
    {
      lock (myItems) myItems.Insert(index, item);
      Changes.Fire(new AddRemoveEventArgs<T>(DataFlow.AddRemove.Add, item));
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

    public int IndexOf(T item) { lock (myItems) return myItems.IndexOf(item); }
  }
}
