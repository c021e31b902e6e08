// Stands in for the platform's task helpers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace JetBrains.Util.Concurrency.Threading.Tasks
{
  public static class TaskUtil
  {
    /// <summary>
    /// The result of the first task to finish with a result that passes the check; default when none
    /// does (or the token is cancelled first).
    /// </summary>
    public static async Task<T?> GetFirstOrDefaultResultAsync<T>(IEnumerable<Task<T>> tasks, CancellationToken cancellationToken, Func<T, bool> check)
    {
      var pending = tasks.ToList();
      var cancelled = Task.Delay(Timeout.Infinite, cancellationToken);
      while (pending.Count > 0)
      {
        var finished = await Task.WhenAny(pending.Append(cancelled)).ConfigureAwait(false);
        if (finished == cancelled) return default;
        var task = (Task<T>) finished;
        pending.Remove(task);
        if (task.Status == TaskStatus.RanToCompletion && check(task.Result)) return task.Result;
      }
      return default;
    }
  }
}
