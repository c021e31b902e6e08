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

    // The same for every item of source.
    public static void FlowInto<TSource, TTarget>(this ICollectionEvents<TSource> source, Lifetime lifetime,
      ICollection<TTarget> target, Func<TSource, TTarget> convert) => source.FlowInto(lifetime, target, convert, _ => true);

    /// <summary>Runs the handler for each item, present and added later, with a lifetime that ends when the item is removed; from any thread.</summary>
    public static void ForEachItemFreeThreaded<T>(this ICollectionEvents<T> collection, Lifetime lifetime, Action<Lifetime, T> handler)
    {
      var items = new Dictionary<object, LifetimeDefinition>();
      collection.AddRemove.Advise(lifetime, args =>
      {
        LifetimeDefinition definition;
        lock (items)
        {
          if (!args.IsAdding)
          {
            if (items.Remove(args.Value!, out definition)) definition.Terminate();
            return;
          }
          definition = lifetime.CreateNested();
          items[args.Value!] = definition;
        }
        handler(definition.Lifetime, args.Value);
      });
    }
  }
}
