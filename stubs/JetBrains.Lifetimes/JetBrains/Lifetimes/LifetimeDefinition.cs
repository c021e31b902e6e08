// Stands in for the lifetimes library's LifetimeDefinition: the owner side of a lifetime that terminates it and runs its actions.
using System;
using System.Collections.Generic;
using System.Threading;
using JetBrains.Diagnostics;

namespace JetBrains.Lifetimes
{
  public class LifetimeDefinition : IDisposable
  {
    internal static readonly LifetimeDefinition Eternal = new LifetimeDefinition { myIsEternal = true, Id = "Eternal" };
    internal static readonly LifetimeDefinition TerminatedDefinition = CreateTerminated();

    private readonly object myLock = new object();
    private readonly List<object> myActions = new List<object>();
    private bool myIsEternal;
    private int myExecutingCount;
    private CancellationTokenSource myCancellationTokenSource;

    public LifetimeDefinition()
    {
    }

    public LifetimeDefinition(Lifetime parent)
    {
      parent.Definition.Attach(this);
    }

    public LifetimeDefinition(Lifetime parent, Action<LifetimeDefinition> atomicAction) : this(parent)
    {
      try
      {
        atomicAction(this);
      }
      catch
      {
        Terminate();
        throw;
      }
    }

    public Lifetime Lifetime => new Lifetime(this);

    public LifetimeStatus Status { get; private set; }

    public int ExecutingCount => Volatile.Read(ref myExecutingCount);

    public LifetimeTerminationTimeoutKind TerminationTimeoutKind { get; set; }

    public object Id { get; set; }

    private static LifetimeDefinition CreateTerminated()
    {
      var definition = new LifetimeDefinition { Id = "Terminated" };
      definition.Terminate();
      return definition;
    }

    internal void Attach(LifetimeDefinition child)
    {
      if (!TryAdd(child))
        child.Terminate();
      else if (!myIsEternal)
        child.TryAdd(new Action(() => Remove(child)));
    }

    internal bool TryAdd(object action)
    {
      if (myIsEternal) return true;
      lock (myLock)
      {
        if (Status != LifetimeStatus.Alive) return false;
        myActions.Add(action);
        return true;
      }
    }

    private void Remove(object action)
    {
      lock (myLock)
      {
        if (Status == LifetimeStatus.Alive) myActions.Remove(action);
      }
    }

    internal CancellationToken ToCancellationToken()
    {
      if (myIsEternal) return CancellationToken.None;
      lock (myLock)
      {
        if (myCancellationTokenSource == null)
        {
          myCancellationTokenSource = new CancellationTokenSource();
          if (Status != LifetimeStatus.Alive) myCancellationTokenSource.Cancel();
        }
        return myCancellationTokenSource.Token;
      }
    }

    internal bool TryStartExecution()
    {
      if (myIsEternal) return true;
      lock (myLock)
      {
        if (Status != LifetimeStatus.Alive) return false;
        myExecutingCount++;
        return true;
      }
    }

    internal void EndExecution()
    {
      if (!myIsEternal) Interlocked.Decrement(ref myExecutingCount);
    }

    public void Terminate()
    {
      if (myIsEternal) return;
      CancellationTokenSource source;
      lock (myLock)
      {
        if (Status != LifetimeStatus.Alive) return;
        Status = LifetimeStatus.Canceling;
        source = myCancellationTokenSource;
      }
      foreach (var child in Snapshot())
        (child as LifetimeDefinition)?.Cancel();
      source?.Cancel();

      var timeout = TerminationTimeoutKind switch
      {
        LifetimeTerminationTimeoutKind.Short => 250,
        LifetimeTerminationTimeoutKind.Long => 5000,
        LifetimeTerminationTimeoutKind.ExtraLong => 30000,
        _ => 500
      };
      if (!SpinWait.SpinUntil(() => ExecutingCount == 0, timeout))
        Log.GetLog<LifetimeDefinition>().Error($"{this}: {ExecutingCount} executions still running after {timeout} ms");

      lock (myLock) Status = LifetimeStatus.Terminating;
      var actions = Snapshot();
      for (var i = actions.Length - 1; i >= 0; i--)
      {
        try
        {
          switch (actions[i])
          {
            case LifetimeDefinition child: child.Terminate(); break;
            case Action action: action(); break;
            case IDisposable disposable: disposable.Dispose(); break;
          }
        }
        catch (Exception e)
        {
          Log.GetLog<LifetimeDefinition>().Error(e);
        }
      }
      lock (myLock)
      {
        myActions.Clear();
        Status = LifetimeStatus.Terminated;
      }
    }

    private void Cancel()
    {
      CancellationTokenSource source;
      lock (myLock)
      {
        if (Status != LifetimeStatus.Alive) return;
        source = myCancellationTokenSource;
      }
      source?.Cancel();
      foreach (var child in Snapshot())
        (child as LifetimeDefinition)?.Cancel();
    }

    private object[] Snapshot()
    {
      lock (myLock) return myActions.ToArray();
    }

    public void Dispose() => Terminate();

    public override string ToString() => $"Lifetime `{Id ?? "<noname>"}` [{Status}]";
  }
}
