// Stands in for the protocol framework's RdTask: a call outcome that its handler sets once.
using System;
using JetBrains.Collections.Viewable;

namespace JetBrains.Rd.Tasks
{
  public class RdTask<T> : IRdTask<T>
  {
    private readonly ViewableProperty<RdTaskResult<T>> myResult = new ViewableProperty<RdTaskResult<T>>();

    public IViewableProperty<RdTaskResult<T>> Result => myResult;

    public bool Set(RdTaskResult<T> result)
    {
      lock (myResult)
      {
        if (myResult.HasValue) return false;
        myResult.Value = result;
        return true;
      }
    }

    public void Set(T value) => Set(RdTaskResult<T>.Success(value));

    public void SetCancelled() => Set(RdTaskResult<T>.Cancelled());

    public void Set(Exception error) => Set(RdTaskResult<T>.Faulted(error));
  }

  public static class RdTask
  {
    public static RdTask<T> Successful<T>(T value)
    {
      var task = new RdTask<T>();
      task.Set(value);
      return task;
    }

    public static RdTask<T> Faulted<T>(Exception error)
    {
      var task = new RdTask<T>();
      task.Set(error);
      return task;
    }

    public static RdTask<T> Cancelled<T>()
    {
      var task = new RdTask<T>();
      task.SetCancelled();
      return task;
    }
  }
}
