// Stands in for the threading library's TaskEx: lets a task run unobserved while still logging its failure.
using System.Threading.Tasks;
using JetBrains.Diagnostics;

namespace JetBrains.Threading
{
  public static class TaskEx
  {
    public static void NoAwait(this Task task) =>
      task.ContinueWith(t => Log.GetLog(typeof(TaskEx)).Error(t.Exception, "Unobserved task failed"),
        TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);

    public static bool IsSucceededEx(this Task task) => task.Status == TaskStatus.RanToCompletion;

    public static bool IsCancelledEx(this Task task) => task.IsCanceled;
  }
}
