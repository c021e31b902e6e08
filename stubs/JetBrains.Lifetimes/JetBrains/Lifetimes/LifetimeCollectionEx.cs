// Stands in for the lifetimes library's collection items that live as long as a lifetime.
using System.Collections.Generic;

namespace JetBrains.Lifetimes;

public static class LifetimeCollectionEx
{
  public static void Add<T>(this ICollection<T> collection, Lifetime lifetime, T item)
  {
    collection.Add(item);
    lifetime.OnTermination(() => collection.Remove(item));
  }
}
