// Stands in for the platform's set that counts how often each item was added.
using System.Collections.Generic;

namespace JetBrains.Util.Collections;

public sealed class CountingSet<T> where T : notnull
{
  private readonly Dictionary<T, int> myCounts = new();

  public void Add(T item) => myCounts[item] = myCounts.TryGetValue(item, out var count) ? count + 1 : 1;

  /// <summary>Takes one count off; the item leaves the set with its last count.</summary>
  public void Remove(T item)
  {
    if (!myCounts.TryGetValue(item, out var count)) return;
    if (count > 1) myCounts[item] = count - 1;
    else myCounts.Remove(item);
  }

  /// <summary>Drops the item with all its counts.</summary>
  public void RemoveAll(T item) => myCounts.Remove(item);

  public bool IsEmpty() => myCounts.Count == 0;
}
