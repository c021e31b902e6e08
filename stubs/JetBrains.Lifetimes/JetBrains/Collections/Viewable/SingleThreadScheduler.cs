// Stands in for the viewable-collections library's SingleThreadScheduler: runs queued actions one by one on its own thread until its lifetime ends.
using System;
using System.Collections.Concurrent;
using System.Threading;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;

namespace JetBrains.Collections.Viewable
{
  public sealed class SingleThreadScheduler : IScheduler
  {
    private readonly BlockingCollection<Action> myQueue = new BlockingCollection<Action>();
    private readonly Lifetime myLifetime;
    private Thread myThread;

    private SingleThreadScheduler(Lifetime lifetime, string name)
    {
      myLifetime = lifetime;
      Name = name;
      lifetime.OnTermination(() => myQueue.CompleteAdding());
    }

    public string Name { get; }

    public bool IsActive => Thread.CurrentThread == myThread;

    public bool OutOfOrderExecution => false;

    public void Queue(Action action)
    {
      try
      {
        myQueue.Add(action);
      }
      catch (InvalidOperationException)
      {
        Log.GetLog<SingleThreadScheduler>().Verbose($"{Name}: dropped an action queued after termination");
      }
    }

    public static SingleThreadScheduler RunOnSeparateThread(Lifetime lifetime, string name)
    {
      var scheduler = new SingleThreadScheduler(lifetime, name);
      var thread = new Thread(scheduler.Run) { Name = name, IsBackground = true };
      scheduler.myThread = thread;
      thread.Start();
      return scheduler;
    }

    public static void RunInCurrentStackframe(Lifetime lifetime, string name, Action<SingleThreadScheduler> beforeStart)
    {
      var scheduler = new SingleThreadScheduler(lifetime, name) { myThread = Thread.CurrentThread };
      beforeStart(scheduler);
      scheduler.Run();
    }

    private void Run()
    {
      foreach (var action in myQueue.GetConsumingEnumerable())
      {
        try
        {
          action();
        }
        catch (Exception e)
        {
          Log.GetLog<SingleThreadScheduler>().Error(e, $"{Name}: queued action failed");
        }
      }
    }

    public override string ToString() => $"SingleThreadScheduler `{Name}`";
  }
}
