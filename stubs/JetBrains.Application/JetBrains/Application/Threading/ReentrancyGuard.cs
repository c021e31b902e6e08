// Stands in for the host platform's guard of the primary thread: queued actions run on the caller's thread here.
using System;
using JetBrains.Lifetimes;

namespace JetBrains.Application.Threading;

public class ReentrancyGuard
{
  public void AssertGuarded()
  {
  }

  /// <summary>True while an action runs under the guard.</summary>
  public bool IsExecuting { get; private set; }

  public void Execute(string name, Action action)
  {
    var outer = IsExecuting;
    IsExecuting = true;
    try { action(); }
    finally { IsExecuting = outer; }
  }

  public void ExecuteOrQueue(Lifetime lifetime, string name, Action action)
  {
    if (lifetime.IsAlive) action();
  }

  public void ExecuteOrQueue(LifetimeDefinition definition, string name, Action action) => ExecuteOrQueue(definition.Lifetime, name, action);
}
