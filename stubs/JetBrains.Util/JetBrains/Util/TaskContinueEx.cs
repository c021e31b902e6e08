// Stands in for the platform's helper that awaits a batch of tasks, logging those that fail and keeping the results of the rest.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace JetBrains.Util;

public static class TaskContinueEx
{
  public static async Task<T[]> ContinueWhenCatchAll<T>(this IEnumerable<Task<T>> tasks, ILogger logger)
  {
    var started = tasks.ToList();
    var results = new List<T>();
    foreach (var task in started)
    {
      try { results.Add(await task); }
      catch (Exception e) { logger.Error(e); }
    }
    return results.ToArray();
  }
}
