// Stands in for the data-flow library's watched collection: each item, present or added later, gets a lifetime that ends when it is removed.
using System;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace JetBrains.DataFlow;

public interface IReadonlyCollectionEvents<T>
{
  void View(Lifetime lifetime, Action<Lifetime, T> handler);

  ISource<AddRemoveEventArgs<T>> AddRemove { get; }
}

public static class ReadonlyCollectionEventsEx
{
  public static void ForEachItem<T>(this IReadonlyCollectionEvents<T> collection, Lifetime lifetime, Action<Lifetime, T> handler) =>
    collection.View(lifetime, handler);
}
