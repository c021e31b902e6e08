// Stands in for the data-flow library's helpers that watch a property's value.
using System;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace JetBrains.DataFlow;

public static class DataFlowPropertyEx
{
  public static void Advise_HasNew<T>(this ISource<PropertyChangedEventArgs<T>> change, Lifetime lifetime, Action<PropertyChangedEventArgs<T>> handler) =>
    change.Advise(lifetime, args =>
    {
      if (args.HasNew) handler(args);
    });
}
