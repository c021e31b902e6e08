// Stand-in for the platform's operators over live collections.
using System;
using System.Collections.Generic;
using JetBrains.Lifetimes;

namespace JetBrains.DataFlow
{
  public static class CollectionEventsEx
  {
    // Keeps target holding the converted items of source that pass the filter, for as long as the lifetime lives.
    public static void FlowInto<TSource, TTarget>(this ICollectionEvents<TSource> source, Lifetime lifetime,
      ICollection<TTarget> target, Func<TSource, TTarget> convert, Func<TSource, bool> filter)
    {
      source.AddRemove.Advise(lifetime, args =>
      {
        if (!filter(args.Value)) return;
        if (args.IsAdding) target.Add(convert(args.Value));
        else target.Remove(convert(args.Value));
      });
      lifetime.OnTermination(() =>
      {
        foreach (var item in source)
          if (filter(item)) target.Remove(convert(item));
      });
    }
  }
}
