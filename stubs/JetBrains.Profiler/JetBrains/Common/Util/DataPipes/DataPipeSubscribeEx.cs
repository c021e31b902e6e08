// Stands in for the profiler libraries' one-shot subscription to a data pipe.
using System;
using JetBrains.Lifetimes;

namespace JetBrains.Common.Util.DataPipes;

public static class DataPipeSubscribeEx
{
  /// <summary>Calls the handler with the first value (current or later) that passes the filter, then unsubscribes.</summary>
  public static void SubscribeOnce<T>(this IDataProvider<T> source, Lifetime lifetime, Func<T, bool> filter, Action<T> handler)
  {
    var once = lifetime.CreateNested();
    source.Subscribe(once.Lifetime, value =>
    {
      if (!once.Lifetime.IsAlive || !filter(value)) return;
      once.Terminate();
      handler(value);
    });
  }
}
