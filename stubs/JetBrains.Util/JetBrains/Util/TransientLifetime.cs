// Stands in for the platform's lifetime that ends when it is disposed.
using System;
using JetBrains.Lifetimes;

namespace JetBrains.Util
{
  public sealed class TransientLifetime : IDisposable
  {
    private readonly LifetimeDefinition myDefinition;

    public TransientLifetime(string id) => myDefinition = new LifetimeDefinition { Id = id };

    public Lifetime Lifetime => myDefinition.Lifetime;

    public static implicit operator Lifetime(TransientLifetime lifetime) => lifetime.Lifetime;

    public void Dispose() => myDefinition.Terminate();
  }
}
