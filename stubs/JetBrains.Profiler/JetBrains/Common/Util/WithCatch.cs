// Stands in for the profiler libraries' value paired with the handler of failures while using it.
using System;

namespace JetBrains.Common.Util
{
  public sealed class WithCatch<T>
  {
    public WithCatch(T value, Action<Exception> onException)
    {
      Value = value;
      OnException = onException;
    }

    public T Value { get; }

    public Action<Exception> OnException { get; }
  }
}
