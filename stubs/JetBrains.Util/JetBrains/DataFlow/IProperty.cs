// Stands in for the data-flow library's property: a value whose changes can be watched.
using System;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace JetBrains.DataFlow;

public interface IProperty<T>
{
  T Value { get; set; }

  T GetValue();

  string? Id { get; }

  /// <summary>
  /// Tells a new watcher the current value, if there is one, then every change.
  /// </summary>
  ISource<PropertyChangedEventArgs<T>> Change { get; }

#if NETCOREAPP
  /// <summary>
  /// Runs the handler for each non-null value, with a lifetime that ends at the next change; callable without the data-flow namespace's extensions.
  /// </summary>
  void WhenNotNull(Lifetime lifetime, Action<Lifetime, T> handler) =>
    this.ForEachValue(lifetime, (lt, value) =>
    {
      if (value != null) handler(lt, value);
    });
#endif
}
