// Stands in for the platform's check for a missing or empty collection.
using System.Collections.Generic;

namespace JetBrains.Util;

public static class CollectionNullOrEmptyEx
{
  public static bool IsNullOrEmpty<T>(this ICollection<T>? collection) => collection == null || collection.Count == 0;

  public static bool IsNullOrEmpty<T>(this List<T>? list) => list == null || list.Count == 0;

  public static bool IsNullOrEmpty<T>(this T[]? array) => array == null || array.Length == 0;
}
