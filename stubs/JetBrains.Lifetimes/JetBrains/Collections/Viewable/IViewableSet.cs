// Stands in for the viewable-collections library's set whose items can be watched with a lifetime each.
using System;
using System.Collections.Generic;
using JetBrains.Lifetimes;

namespace JetBrains.Collections.Viewable
{
  public interface IViewableSet<T> : IEnumerable<T>
  {
    bool Add(T item);

    bool Remove(T item);

    /// <summary>Each item, present or added later, gets a lifetime that ends when it leaves the set.</summary>
    void View(Lifetime lifetime, Action<Lifetime, T> handler);
  }
}
