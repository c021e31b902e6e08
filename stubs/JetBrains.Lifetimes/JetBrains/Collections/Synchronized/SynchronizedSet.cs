// Stands in for the collections library's SynchronizedSet: a hash set safe to use from several threads.
using System.Collections;
using System.Collections.Generic;

namespace JetBrains.Collections.Synchronized
{
  public class SynchronizedSet<T> : ICollection<T>
  {
    private readonly HashSet<T> mySet;

    public SynchronizedSet(IEqualityComparer<T> comparer = null)
    {
      mySet = new HashSet<T>(comparer);
    }

    public int Count
    {
      get { lock (mySet) return mySet.Count; }
    }

    public bool IsReadOnly => false;

    void ICollection<T>.Add(T item) => Add(item);

    public bool Add(T item)
    {
      lock (mySet) return mySet.Add(item);
    }

    public bool Remove(T item)
    {
      lock (mySet) return mySet.Remove(item);
    }

    public bool Contains(T item)
    {
      lock (mySet) return mySet.Contains(item);
    }

    public void Clear()
    {
      lock (mySet) mySet.Clear();
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
      lock (mySet) mySet.CopyTo(array, arrayIndex);
    }

    /// <summary>Enumerates a copy taken under the lock.</summary>
    public IEnumerator<T> GetEnumerator()
    {
      lock (mySet) return new List<T>(mySet).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
