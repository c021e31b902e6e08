// Stands in for the platform's binary search of a sorted list by a comparison with the target.
using System;
using System.Collections.Generic;

namespace JetBrains.Util.DataStructures;

public static class ListBinarySearchEx
{
  /// <summary>
  /// The comparer tells, for an item, whether it lies below (-1), at (0) or above (1) the target.
  /// </summary>
  public static BinarySearchResult<T> BinarySearchEx<T>(this IList<T> list, Func<T, int> comparer)
  {
    int low = 0, high = list.Count - 1;
    while (low <= high)
    {
      int middle = (low + high) / 2;
      int result = comparer(list[middle]);
      if (result == 0) return new BinarySearchResult<T>(middle, middle);
      if (result < 0) low = middle + 1;
      else high = middle - 1;
    }
    return new BinarySearchResult<T>(high, low);
  }
}
