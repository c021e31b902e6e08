// Stands in for the platform's check whether the running activity was asked to stop.
using System;
using JetBrains.Lifetimes;

namespace JetBrains.Application;

public sealed class Interruption
{
  [ThreadStatic] private static Interruption? ourCurrent;

  private InterruptionSet? mySet;

  public static Interruption Current => ourCurrent ??= new Interruption();

  /// <summary>Runs the action with the set's sources checked by <see cref="CheckAndThrow"/>.</summary>
  internal void Using(InterruptionSet set, Action action)
  {
    var previous = mySet;
    mySet = set;
    try { action(); }
    finally { mySet = previous; }
  }

  public void CheckAndThrow()
  {
    if (mySet != null && mySet.Source.Lifetime.IsNotAlive) throw new OperationCanceledException();
  }
}
