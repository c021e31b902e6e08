// Stands in for the platform's interruption that fires when a lifetime ends.
using JetBrains.Lifetimes;

namespace JetBrains.Application;

public sealed class LifetimeInterruptionSource
{
  private LifetimeInterruptionSource(Lifetime lifetime) => Lifetime = lifetime;

  public Lifetime Lifetime { get; }

  public static LifetimeInterruptionSource Create(Lifetime lifetime) => new(lifetime);
}
