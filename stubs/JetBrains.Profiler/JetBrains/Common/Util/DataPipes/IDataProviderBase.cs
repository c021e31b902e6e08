// Stands in for the profiler libraries' data pipe, as the base that data providers share: a source of values that subscribers follow.
using System;
using JetBrains.Lifetimes;

namespace JetBrains.Common.Util.DataPipes;

public interface IDataProviderBase<out T>
{
  // The handler sees the current value at once (if there is one) and every later change, while the lifetime lives.
  void Subscribe(Lifetime lifetime, Action<T> handler);
}
