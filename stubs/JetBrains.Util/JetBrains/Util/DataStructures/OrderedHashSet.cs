// Stands in for the platform's set that enumerates its items in the order they were first added.
using System.Collections;
using System.Collections.Generic;

namespace JetBrains.Util.DataStructures;

public sealed class OrderedHashSet<T> : ICollection<T>
{
  private readonly HashSet<T> mySet;
  private readonly List<T> myOrder = new();

  public OrderedHashSet(IEqualityComparer<T> comparer) => mySet = new HashSet<T>(comparer);

  public int Count => myOrder.Count;

  public bool IsReadOnly => false;

  public bool Add(T item)
  {
    if (!mySet.Add(item)) return false;
    myOrder.Add(item);
    return true;
  }

  void ICollection<T>.Add(T item) => Add(item);

  public bool Contains(T item) => mySet.Contains(item);

  public bool Remove(T item) => mySet.Remove(item) && myOrder.Remove(item);

  public void Clear()
  {
    mySet.Clear();
    myOrder.Clear();
  }

  public void CopyTo(T[] array, int arrayIndex) => myOrder.CopyTo(array, arrayIndex);

  public IEnumerator<T> GetEnumerator() => myOrder.GetEnumerator();

  IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
