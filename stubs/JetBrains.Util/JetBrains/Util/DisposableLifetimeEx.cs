// Stand-in for the platform's helper that disposes an object when a lifetime terminates.
using System;
using JetBrains.Lifetimes;

namespace JetBrains.Util
{
  public static class DisposableLifetimeEx
  {
    public static T WithLifetime<T>(this T disposable, Lifetime lifetime) where T : IDisposable
    {
      lifetime.OnTermination(disposable.Dispose);
      return disposable;
    }
  }
}
