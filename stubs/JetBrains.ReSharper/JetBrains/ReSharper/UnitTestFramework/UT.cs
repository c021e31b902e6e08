// Stands in for the IDE's unit testing events and lock.
using System;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace JetBrains.ReSharper.UnitTestFramework;

public static class UT
{
  public static class Events
  {
    public static class Result
    {
      public static readonly EventSource<UnitTestResultEventArgs> Updated = new();
    }
  }

  /// <summary>
  /// This stub's cookie takes no lock and its Dispose does nothing, unlike the IDE's read lock.
  /// </summary>
  public static IDisposable ReadLock() => new Cookie();

  public sealed class EventSource<T>
  {
    private readonly Signal<T> mySignal = new();

    public void Subscribe(Lifetime lifetime, Action<T> handler) => mySignal.Advise(lifetime, handler);

    public void Fire(T value) => mySignal.Fire(value);
  }

  private sealed class Cookie : IDisposable
  {
    public void Dispose()
    {
    }
  }
}
