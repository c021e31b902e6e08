// Stands in for the lifetimes library's ExecuteIfAliveCookie: keeps a lifetime from finishing termination while code runs under it.
using System;

namespace JetBrains.Lifetimes
{
  public readonly struct ExecuteIfAliveCookie : IDisposable
  {
    private readonly LifetimeDefinition myDefinition;

    internal ExecuteIfAliveCookie(LifetimeDefinition definition)
    {
      myDefinition = definition;
      Succeed = definition.TryStartExecution();
    }

    public bool Succeed { get; }

    public void Dispose()
    {
      if (Succeed) myDefinition.EndExecution();
    }
  }
}
