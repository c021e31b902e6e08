// Stands in for the host platform's helpers that run work on a task host: here each item's work runs as its own task, all awaited together.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace JetBrains.Application.Threading.Tasks;

public static class TaskHostEx
{
  /// <summary>The results in the items' order; nothing starts once the lifetime has ended.</summary>
  public static async Task<TResult[]> SelectAsyncOnTaskHostAsync<T, TResult>(this IEnumerable<T> items, OuterLifetime lifetime, ITaskHost tasker,
    ILogger logger, Func<T, Task<TResult>> selector)
  {
    var tasks = items.Select(item => Task.Run(() =>
    {
      if (!((Lifetime)lifetime).IsAlive) throw new OperationCanceledException();
      return selector(item);
    })).ToList();
    return await Task.WhenAll(tasks);
  }
}
