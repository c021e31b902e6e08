using System;
using System.Collections.Generic;
using JetBrains.Common.Util;

namespace DPA.Monitoring.Services.EventHandlers
{
  /// <summary>
  /// Keeps at most the given number of items, the first ones in the comparison's order; adding past the limit evicts
  /// the last one, which may be the item just added.
  /// </summary>
  public class LimitedCountContainer<T>
  {
    private readonly int myCount;
    private readonly Comparison<T> myComparison;
    private readonly List<T> myItems = new List<T>();

    public LimitedCountContainer(int count, Comparison<T> comparison)
    {
      myCount = count;
      myComparison = comparison;
    }

    /// <summary>
    /// The evicted item, or nothing while the limit is not reached.
    /// </summary>
    public Maybe<T> Add(T item)
    {
      lock (myItems)
      {
        var index = myItems.FindIndex(x => myComparison(item, x) < 0);
        myItems.Insert(index < 0 ? myItems.Count : index, item);
        if (myItems.Count <= myCount)
          return Maybe<T>.Nothing;
        var evicted = myItems[^1];
        myItems.RemoveAt(myItems.Count - 1);
        return evicted;
      }
    }
  }
}
