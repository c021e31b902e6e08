// Stands in for the viewable-collections library's Signal: hands each fired value to every live subscriber.
using System;
using System.Collections.Generic;
using JetBrains.Lifetimes;

namespace JetBrains.Collections.Viewable
{
  public class Signal<T> : ISignal<T>
  {
    private readonly object myLock = new object();
    private List<Action<T>> myHandlers = new List<Action<T>>();

    public void Advise(Lifetime lifetime, Action<T> handler)
    {
      if (lifetime.IsNotAlive) return;
      lock (myLock) myHandlers = new List<Action<T>>(myHandlers) { handler };
      lifetime.OnTermination(() =>
      {
        lock (myLock)
        {
          var handlers = new List<Action<T>>(myHandlers);
          handlers.Remove(handler);
          myHandlers = handlers;
        }
      });
    }

    public void Fire(T value)
    {
      List<Action<T>> handlers;
      lock (myLock) handlers = myHandlers;
      foreach (var handler in handlers)
        handler(value);
    }
  }
}
