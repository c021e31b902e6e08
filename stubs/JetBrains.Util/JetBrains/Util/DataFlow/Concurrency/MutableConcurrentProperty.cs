// Stand-in for the platform's thread-safe mutable property whose latest value can be viewed asynchronously.
using System;
using System.Threading.Tasks;
using JetBrains.Lifetimes;

namespace JetBrains.Util.DataFlow.Concurrency
{
  public sealed class MutableConcurrentProperty<T>
  {
    private readonly object myLock = new object();
    private T myValue;
    private Action<T>? myChanged;

    public MutableConcurrentProperty(T value) => myValue = value;

    public T Value
    {
      get
      {
        lock (myLock) return myValue;
      }
    }

    public void Update(Func<T, T> update)
    {
      lock (myLock)
      {
        myValue = update(myValue);
        myChanged?.Invoke(myValue);
      }
    }

    /// <summary>
    /// Runs the handler on the scheduler for the current value and each later one, under a lifetime that ends
    /// when the next value comes or the view's lifetime ends. The task completes when the view's lifetime ends.
    /// </summary>
    public Task ViewLatestAsync(Lifetime lifetime, TaskScheduler scheduler, Func<Lifetime, T, Task> handler)
    {
#if NETFRAMEWORK
      var viewEnded = new TaskCompletionSource<bool>();
#else
      var viewEnded = new TaskCompletionSource();
#endif
      LifetimeDefinition? latest = null;

      void OnValue(T value)
      {
        latest?.Terminate();
        if (!lifetime.IsAlive) return;
        var valueLifetime = (latest = lifetime.CreateNested()).Lifetime;
        Task.Factory.StartNew(() => handler(valueLifetime, value), default, TaskCreationOptions.None, scheduler).Unwrap()
          .ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted);
      }

      lock (myLock)
      {
        myChanged += OnValue;
        OnValue(myValue);
      }
      lifetime.OnTermination(() =>
      {
        lock (myLock) myChanged -= OnValue;
#if NETFRAMEWORK
        viewEnded.TrySetResult(true);
#else
        viewEnded.TrySetResult();
#endif
      });
      return viewEnded.Task;
    }
  }
}
