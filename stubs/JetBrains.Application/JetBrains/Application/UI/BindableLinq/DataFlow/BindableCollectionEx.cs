// Stands in for the host platform's bindable collections: a collection watched as a whole.
using System.Collections.Generic;
using System.Linq;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace JetBrains.Application.UI.BindableLinq.DataFlow;

public static class BindableCollectionEx
{
  /// <summary>
  /// Fires the collection's items after each change.
  /// </summary>
  public static ISource<IEnumerable<T>> ToSignal<T>(this ICollectionEvents<T> collection, Lifetime lifetime)
  {
    var signal = new Collections.Viewable.Signal<IEnumerable<T>>();
    collection.AddRemove.Advise(lifetime, _ => signal.Fire(collection.ToList()));
    return signal;
  }
}
