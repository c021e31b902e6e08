// Stands in for the threading library's TaskEx: lets a task run on without being awaited, logging its failure.
using System.Threading.Tasks;
using JetBrains.Diagnostics;

namespace JetBrains.Threading
{
  public static class TaskEx
  {
    public static void NoAwait(this Task task) =>
      task.ContinueWith(t => Log.GetLog(typeof(TaskEx)).Error(t.Exception!, "Task not awaited failed"), TaskContinuationOptions.OnlyOnFaulted);
  }
}
