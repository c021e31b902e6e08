// Stands in for the collections library's SynchronizedList: a list safe to use from several threads.
using System.Collections;
using System.Collections.Generic;

namespace JetBrains.Collections.Synchronized
{
  public class SynchronizedList<T> : ICollection<T>
  {
    private readonly List<T> myList = new List<T>();

    public int Count
    {
      get { lock (myList) return myList.Count; }
    }

    public bool IsReadOnly => false;

    public void Add(T item)
    {
      lock (myList) myList.Add(item);
    }

    public bool Remove(T item)
    {
      lock (myList) return myList.Remove(item);
    }

    public bool Contains(T item)
    {
      lock (myList) return myList.Contains(item);
    }

    public void Clear()
    {
      lock (myList) myList.Clear();
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
      lock (myList) myList.CopyTo(array, arrayIndex);
    }

    /// <summary>Enumerates a copy taken under the lock.</summary>
    public IEnumerator<T> GetEnumerator()
    {
      lock (myList) return new List<T>(myList).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
