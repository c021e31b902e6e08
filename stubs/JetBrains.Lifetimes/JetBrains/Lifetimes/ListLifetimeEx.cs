// Stands in for the lifetimes library's lifetimed list add: the item stays in the list while the lifetime lives.
using System.Collections.Generic;

namespace JetBrains.Lifetimes
{
  public static class ListLifetimeEx
  {
    public static void Add<T>(this IList<T> list, Lifetime lifetime, T item) => JetBrains.Collections.CollectionEx.Add(list, lifetime, item);
  }
}
