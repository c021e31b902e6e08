// Stand-in for the platform's sequence emptiness helper.
using System.Collections.Generic;
using System.Linq;

namespace JetBrains.Util
{
  public static class EnumerableIsEmptyEx
  {
    public static bool IsEmpty<T>(this IEnumerable<T> items) => !items.Any();

    public static bool IsNotEmpty<T>(this IEnumerable<T> items) => items.Any();
  }
}
