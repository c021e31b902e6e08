// Stands in for the worker library's endpoint helper: a protocol handler that runs on the Roslyn host thread.
using System;
using System.Threading.Tasks;
using JetBrains.Lifetimes;
using JetBrains.Rd.Tasks;
using JetBrains.Roslyn.Host.Utils.Multithreading;

namespace JetBrains.Roslyn.Host.Utils;

public static class RdEndpointRoslynEx
{
  public static void SetRoslynHandler<TReq, TRes>(this IRdEndpoint<TReq, TRes> endpoint, RoslynHostSchedulerProvider schedulerProvider, Func<Lifetime, TReq, Task<TRes>> handler) =>
    endpoint.Set((lifetime, request) =>
    {
      var result = new TaskCompletionSource<TRes>(TaskCreationOptions.RunContinuationsAsynchronously);
      schedulerProvider.Scheduler.Queue(() =>
      {
        Task<TRes> task;
        try
        {
          task = handler(lifetime, request);
        }
        catch (Exception e)
        {
          task = Task.FromException<TRes>(e);
        }
        task.ContinueWith(t =>
        {
          if (t.IsCanceled) result.TrySetCanceled();
          else if (t.IsFaulted) result.TrySetException(t.Exception!.InnerExceptions);
          else result.TrySetResult(t.Result);
        }, TaskContinuationOptions.ExecuteSynchronously);
      });
      return result.Task.ToRdTask();
    });
}
