// Stands in for the platform's set of reasons that interrupt an activity.

namespace JetBrains.Application;

public sealed class InterruptionSet
{
  public InterruptionSet(LifetimeInterruptionSource source) => Source = source;

  public LifetimeInterruptionSource Source { get; }
}
