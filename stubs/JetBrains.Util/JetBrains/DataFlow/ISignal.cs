// Stands in for the data-flow library's signal: values fired by hand to the handlers advised for a lifetime.
using JetBrains.Collections.Viewable;

namespace JetBrains.DataFlow;

public interface ISignal<T> : ISource<T>
{
  void Fire(T value);
}
