// Stands in for the viewable-collections library's IReadonlyProperty: a watched value that its owner changes.
using JetBrains.Core;

namespace JetBrains.Collections.Viewable
{
  public interface IReadonlyProperty<T> : ISource<T>
  {
    Maybe<T> Maybe { get; }

    T Value { get; }

    ISource<T> Change { get; }
  }
}
