// Stands in for the platform's binary search over a sorted array by a key.
using System;
using System.Collections.Generic;

namespace JetBrains.Util
{
  public static class BinarySearchUtil
  {
    public readonly struct Result
    {
      public Result(int nearestIndexNotAboveTarget) => NearestIndexNotAboveTarget = nearestIndexNotAboveTarget;

      /// <summary>Index of the last item whose key is not above the target, -1 when all are above.</summary>
      public int NearestIndexNotAboveTarget { get; }

      public int NearestIndexNotAboveTargetOrFirst => Math.Max(NearestIndexNotAboveTarget, 0);
    }

    public static Result BinarySearch<T, TKey>(IList<T> items, TKey target, Func<T, TKey> key)
    {
      var comparer = Comparer<TKey>.Default;
      int low = 0, high = items.Count - 1;
      while (low <= high)
      {
        var middle = low + (high - low) / 2;
        if (comparer.Compare(key(items[middle]), target) <= 0)
          low = middle + 1;
        else
          high = middle - 1;
      }
      return new Result(high);
    }
  }
}
