// Stands in for the protocol framework's task extensions: handler shapes for endpoints and conversions between RdTask and Task.
using System;
using System.Threading.Tasks;
using JetBrains.Lifetimes;

namespace JetBrains.Rd.Tasks
{
  public static class RdTaskEx
  {
    public static void Set<TReq, TRes>(this IRdEndpoint<TReq, TRes> endpoint, Func<Lifetime, TReq, TRes> handler) =>
      endpoint.Set((lifetime, request) => RdTask.Successful(handler(lifetime, request)));

    public static void Set<TReq, TRes>(this IRdEndpoint<TReq, TRes> endpoint, Func<Lifetime, TReq, Task<TRes>> handler) =>
      endpoint.Set((lifetime, request) => handler(lifetime, request).ToRdTask());

    public static RdTask<JetBrains.Core.Unit> ToRdTask(this Task task) =>
      task.ContinueWith(t =>
      {
        t.GetAwaiter().GetResult();
        return JetBrains.Core.Unit.Instance;
      }, TaskContinuationOptions.ExecuteSynchronously).ToRdTask();

    public static void SetSync<TReq, TRes>(this IRdEndpoint<TReq, TRes> endpoint, Func<Lifetime, TReq, TRes> handler) =>
      endpoint.Set(handler);

    public static void SetRdTask<TReq, TRes>(this IRdEndpoint<TReq, TRes> endpoint, Func<Lifetime, TReq, RdTask<TRes>> handler) =>
      endpoint.Set(handler);

    public static void SetAsync<TReq, TRes>(this IRdEndpoint<TReq, TRes> endpoint, Func<Lifetime, TReq, Task<TRes>> handler) =>
      endpoint.Set((lifetime, request) => handler(lifetime, request).ToRdTask());

    public static RdTask<T> ToRdTask<T>(this Task<T> task)
    {
      var result = new RdTask<T>();
      task.ContinueWith(t =>
      {
        if (t.IsCanceled) result.SetCancelled();
        else if (t.IsFaulted) result.Set(t.Exception.InnerExceptions.Count == 1 ? t.Exception.InnerException : t.Exception);
        else result.Set(t.Result);
      }, TaskContinuationOptions.ExecuteSynchronously);
      return result;
    }

    public static Task<T> AsTask<T>(this IRdTask<T> task)
    {
      var source = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
      task.Result.Advise(Lifetime.Eternal, result =>
      {
        switch (result.Status)
        {
          case RdTaskStatus.Success: source.TrySetResult(result.Result); break;
          case RdTaskStatus.Canceled: source.TrySetCanceled(); break;
          default: source.TrySetException(result.Error); break;
        }
      });
      return source.Task;
    }
  }
}
