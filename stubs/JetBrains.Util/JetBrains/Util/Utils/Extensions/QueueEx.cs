// Stand-in for the platform's queue helpers.
using System.Collections.Generic;

namespace JetBrains.Util.Utils.Extensions
{
  public static class QueueEx
  {
    public static void EnqueueRange<T>(this Queue<T> queue, IEnumerable<T> items)
    {
      foreach (var item in items)
        queue.Enqueue(item);
    }
  }
}
