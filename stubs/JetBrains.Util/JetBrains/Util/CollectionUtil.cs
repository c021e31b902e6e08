// Stand-in for the platform's collection helpers.
using System.Collections.Generic;

namespace JetBrains.Util
{
  public static class CollectionUtil
  {
    public static bool IsNullOrEmpty<T>(this IReadOnlyCollection<T>? collection) => collection == null || collection.Count == 0;
  }
}
