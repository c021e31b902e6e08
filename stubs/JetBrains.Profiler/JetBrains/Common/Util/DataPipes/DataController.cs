// Stands in for the profiler libraries' data pipe implementation: holds a value and tells subscribers of changes.
using System;
using System.Collections.Generic;
using JetBrains.Lifetimes;

namespace JetBrains.Common.Util.DataPipes;

public class DataController<T> : IDataController<T>, IDataSink<T>
{
  private readonly List<Action<T>> myHandlers = new();
  private T myValue;

  public DataController() { }

  public DataController(T value)
  {
    myValue = value;
    HasValue = true;
  }

  public bool HasValue { get; private set; }

  public T Value
  {
    get => myValue;
    set
    {
      if (HasValue && EqualityComparer<T>.Default.Equals(myValue, value)) return;
      myValue = value;
      HasValue = true;
      foreach (var handler in myHandlers.ToArray()) handler(value);
    }
  }

  public void Subscribe(Lifetime lifetime, Action<T> handler)
  {
    if (!lifetime.IsAlive) return;
    lock (myHandlers) myHandlers.Add(handler);
    lifetime.OnTermination(() => { lock (myHandlers) myHandlers.Remove(handler); });
    if (HasValue) handler(myValue);
  }
}
