// Stands in for the data-flow library's property: a value whose changes can be watched.
using JetBrains.Collections.Viewable;

namespace JetBrains.DataFlow;

public interface IProperty<T>
{
  T Value { get; set; }

  T GetValue() => Value;

  /// <summary>
  /// Tells a new watcher the current value, if there is one, then every change.
  /// </summary>
  ISource<PropertyChangedEventArgs<T>> Change { get; }
}
