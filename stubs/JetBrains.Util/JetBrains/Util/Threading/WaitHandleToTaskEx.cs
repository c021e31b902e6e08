// Stands in for the utility library's task that completes when a wait handle is set.
using System.Threading;
using System.Threading.Tasks;

namespace JetBrains.Util.Threading
{
  public static class WaitHandleToTaskEx
  {
    /// <summary>Completes when the handle is set, and is cancelled with the token.</summary>
    public static Task ToTask(this WaitHandle handle, CancellationToken cancellationToken = default)
    {
      var completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
      var registration = ThreadPool.RegisterWaitForSingleObject(handle, (_, _) => completion.TrySetResult(true), null, Timeout.Infinite, true);
      cancellationToken.Register(() =>
      {
        registration.Unregister(null);
        completion.TrySetCanceled(cancellationToken);
      });
      return completion.Task;
    }
  }
}
