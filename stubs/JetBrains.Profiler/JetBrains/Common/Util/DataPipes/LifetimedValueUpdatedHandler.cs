// Stands in for the profiler libraries' data-pipe handler that gets each value with a lifetime lasting until the next value.
using System;
using JetBrains.Lifetimes;

namespace JetBrains.Common.Util.DataPipes;

public class LifetimedValueUpdatedHandler<T>
{
  public LifetimedValueUpdatedHandler(Action<Lifetime, T> handler) => Handler = handler;

  public Action<Lifetime, T> Handler { get; }
}
