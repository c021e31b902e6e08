// Stands in for the profiler libraries' data pipes combined from many, and subscriptions whose lifetime ends at the next value.
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Lifetimes;

namespace JetBrains.Common.Util.DataPipes;

public static class DataPipeSafeEx
{
  public static IDataProvider<T[]> Combine<T>(this IEnumerable<IDataProvider<T>> sources) => sources.ToArray().Combine(values => values);

  public static IDataProvider<TResult> CombineSafe<T1, T2, TResult>(this IDataProvider<T1> first, IDataProvider<T2> second,
    Func<T1, T2, TResult> combine) => first.Combine(second, combine);

  /// <summary>Each value gets a lifetime that ends when the next value comes or the subscription's lifetime ends.</summary>
  public static void SubscribeWithLifetimeSafe<T>(this IDataProvider<T> source, Lifetime lifetime, Action<Lifetime, T> handler)
  {
    LifetimeDefinition? current = null;
    source.Subscribe(lifetime, value =>
    {
      current?.Terminate();
      current = new LifetimeDefinition(lifetime);
      handler(current.Lifetime, value);
    });
  }
}
