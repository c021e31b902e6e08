// Stand-in for the platform's task helpers: waits for a task and hands a failure to the caller instead of throwing.
using System;
using System.Threading.Tasks;

namespace JetBrains.Util.Concurrency
{
  public static class TaskHelper
  {
    /// <summary>The task's result; default when it failed or was cancelled, after <paramref name="onError"/> got the failure.</summary>
    public static T GetTaskResult<T>(Task<T> task, Action<Exception> onError)
    {
      try
      {
        return task.GetAwaiter().GetResult();
      }
      catch (Exception e)
      {
        onError(e);
        return default;
      }
    }
  }
}
