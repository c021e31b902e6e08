/*
 * Sorts components by descending Priority. The sort is stable and deferred, so priorities 1, 5, 5
 * yield both 5s in their original order, then 1.
 */
using System.Collections.Generic;
using System.Linq;

namespace Mono.Debugging.Autofac
{
  public static class OrderedComponentsEx
  {
    public static IEnumerable<T> FromHighToLowPriority<T>(this IEnumerable<T> components) where T: IOrdered
    {
      return components.OrderByDescending(ordered => ordered.Priority);
    }
  }
}
