// Stands in for the platform's interruptible read activity: start and run under the read lock, then completed, or cancelled when interrupted; the host here runs it at once on the caller's thread.
using System;
using JetBrains.Lifetimes;

namespace JetBrains.Application.Threading;

public sealed class InterruptableReadActivityThe
{
  private readonly Lifetime myLifetime;
  private readonly IShellLocks myShellLocks;
  private readonly InterruptionSet myInterruptionSet;

  public InterruptableReadActivityThe(Lifetime lifetime, IShellLocks shellLocks, InterruptionSet interruptionSet)
  {
    myLifetime = lifetime;
    myShellLocks = shellLocks;
    myInterruptionSet = interruptionSet;
  }

  public Action? FuncStart { get; set; }

  public Action? FuncRun { get; set; }

  public Action? FuncCompleted { get; set; }

  public Action? FuncCancelled { get; set; }

  /// <summary>Start's cancellation goes to the caller; one in run calls <see cref="FuncCancelled"/>.</summary>
  public void DoStart()
  {
    if (myLifetime.IsNotAlive) return;
    using (myShellLocks.UsingReadLock()) FuncStart?.Invoke();
    try
    {
      Interruption.Current.Using(myInterruptionSet, () =>
      {
        using (myShellLocks.UsingReadLock()) FuncRun?.Invoke();
      });
    }
    catch (OperationCanceledException)
    {
      FuncCancelled?.Invoke();
      return;
    }
    FuncCompleted?.Invoke();
  }
}
