/*
 * Extension methods that pick the first component in a sequence whose IsApplicable accepts the
 * given arguments, with overloads for one to four arguments. Each one walks the sequence in order
 * and stops at the first match, so later components are never asked. It returns null when the
 * sequence is empty or nothing matches. Sorting the sequence first, for example with
 * FromHighToLowPriority, therefore decides which of several matches wins.
 */
using System.Collections.Generic;

namespace Mono.Debugging.Autofac
{
  public static class ApplicableComponentsEx
  {
    [JetBrains.Annotations.CanBeNull]
    public static TComponent Find<TComponent, TParam>([JetBrains.Annotations.NotNull] this IEnumerable<TComponent> components, TParam param)
      where TComponent : class, IApplicable<TParam>
    {
      // The sequence is enumerated lazily, so a deferred query is only evaluated up to the first
      // match.
      foreach (var applicable in components)
      {
        if (applicable.IsApplicable(param)) return applicable;
      }

      // Returning null rather than throwing is how "no applicable component" is reported, so
      // callers must check the result.
      return null;
    }

    [JetBrains.Annotations.CanBeNull]
    public static TComponent Find<TComponent, TParam1, TParam2>([JetBrains.Annotations.NotNull] this IEnumerable<TComponent> components,
      TParam1 param1, TParam2 param2)
      where TComponent : class, IApplicable<TParam1, TParam2>
    {
      foreach (var applicable in components)
      {
        if (applicable.IsApplicable(param1, param2)) return applicable;
      }

      return null;
    }

    [JetBrains.Annotations.CanBeNull]
    public static TComponent Find<TComponent, TParam1, TParam2, TParam3>([JetBrains.Annotations.NotNull] this IEnumerable<TComponent> components,
      TParam1 param1, TParam2 param2, TParam3 param3)
      where TComponent : class, IApplicable<TParam1, TParam2, TParam3>
    {
      foreach (var applicable in components)
      {
        if (applicable.IsApplicable(param1, param2, param3)) return applicable;
      }

      return null;
    }

    [JetBrains.Annotations.CanBeNull]
    public static TComponent Find<TComponent, TParam1, TParam2, TParam3, TParam4>(
      [JetBrains.Annotations.NotNull] this IEnumerable<TComponent> components, TParam1 param1, TParam2 param2, TParam3 param3, TParam4 param4)
      where TComponent : class, IApplicable<TParam1, TParam2, TParam3, TParam4>
    {
      foreach (var applicable in components)
      {
        if (applicable.IsApplicable(param1, param2, param3, param4)) return applicable;
      }

      return null;
    }
  }
}
