// Stands in for the lifetimes library's OuterLifetime: a lifetime handed to code that may run under it but not end it.
using System;
using JetBrains.Diagnostics;

namespace JetBrains.Lifetimes
{
  public readonly struct OuterLifetime
  {
    private readonly Lifetime myLifetime;

    private OuterLifetime(Lifetime lifetime)
    {
      myLifetime = lifetime;
    }

    public static implicit operator OuterLifetime(Lifetime lifetime) => new OuterLifetime(lifetime);

    public static implicit operator Lifetime(OuterLifetime lifetime) => lifetime.myLifetime;

    /// <summary>Runs <paramref name="action"/> unless the lifetime has ended; with <paramref name="wrapExceptions"/> its failure is logged and reported as not succeeded instead of thrown.</summary>
    public ExecuteResult TryExecute(Action<Lifetime> action, bool wrapExceptions = false)
    {
      using var cookie = myLifetime.UsingExecuteIfAlive();
      if (!cookie.Succeed) return new ExecuteResult(false);
      try
      {
        action(myLifetime);
        return new ExecuteResult(true);
      }
      catch (Exception e) when (wrapExceptions)
      {
        Log.GetLog(typeof(OuterLifetime)).Error(e);
        return new ExecuteResult(false);
      }
    }

    public readonly struct ExecuteResult
    {
      public ExecuteResult(bool succeed)
      {
        Succeed = succeed;
      }

      public bool Succeed { get; }
    }
  }
}
