// Stands in for the platform's binary search over a sorted list by a comparison of each item with the sought one.
using System;
using System.Collections.Generic;

namespace JetBrains.Util
{
  public static class ListBinarySearchIndexEx
  {
    /// <summary>
    /// <paramref name="comparison"/> is negative for an item before the sought place, positive after it. Returns the
    /// index of an item comparing equal, or the complement of the index to insert at.
    /// </summary>
    public static int BinarySearch<T>(this IList<T> list, Func<T, int> comparison)
    {
      int low = 0, high = list.Count - 1;
      while (low <= high)
      {
        var middle = low + (high - low) / 2;
        var result = comparison(list[middle]);
        if (result == 0)
          return middle;
        if (result < 0)
          low = middle + 1;
        else
          high = middle - 1;
      }
      return ~low;
    }
  }
}
