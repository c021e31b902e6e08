// Stands in for the data-flow library's watched collection: each item, present or added later, gets a lifetime that ends when it is removed.
using System;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace JetBrains.DataFlow;

public interface IReadonlyCollectionEvents<T> : System.Collections.Generic.IReadOnlyCollection<T>
{
  void View(Lifetime lifetime, Action<Lifetime, T> handler);

  ISource<AddRemoveEventArgs<T>> AddRemove { get; }

#if NETCOREAPP
  // The items present now, as View shows them.
  int Count => Items().Count;

  int System.Collections.Generic.IReadOnlyCollection<T>.Count => Count;

  System.Collections.Generic.IEnumerator<T> System.Collections.Generic.IEnumerable<T>.GetEnumerator() => Items().GetEnumerator();

  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => Items().GetEnumerator();

  private System.Collections.Generic.List<T> Items()
  {
    var items = new System.Collections.Generic.List<T>();
    using var definition = new LifetimeDefinition();
    View(definition.Lifetime, (_, item) => items.Add(item));
    return items;
  }
#else
  int Count { get; }
#endif
}

public static class ReadonlyCollectionEventsEx
{
  public static void ForEachItem<T>(this IReadonlyCollectionEvents<T> collection, Lifetime lifetime, Action<Lifetime, T> handler) =>
    collection.View(lifetime, handler);

  // Keeps target holding the converted items of the collection, for as long as the lifetime lives.
  public static void FlowInto<TSource, TTarget>(this IReadonlyCollectionEvents<TSource> source, Lifetime lifetime,
    System.Collections.Generic.ICollection<TTarget> target, Func<TSource, TTarget> convert) =>
    source.View(lifetime, (itemLifetime, item) =>
    {
      var converted = convert(item);
      target.Add(converted);
      itemLifetime.OnTermination(() => target.Remove(converted));
    });

  // A property that follows the number of items in the collection for the lifetime.
  public static IProperty<int> CreateCount<T>(this IReadonlyCollectionEvents<T> collection, Lifetime lifetime)
  {
    var count = new Property<int>("Count") { Value = 0 };
    collection.View(lifetime, (itemLifetime, _) =>
    {
      count.Value++;
      itemLifetime.OnTermination(() => count.Value--);
    });
    return count;
  }
}
