// Stand-in for the platform's live collection whose subscribers see items added and removed.
using System;
using System.Collections.Generic;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace JetBrains.DataFlow
{
#if NETCOREAPP
  public interface ICollectionEvents<T> : ICollection<T>, IReadonlyCollectionEvents<T>
  {
    // A new subscriber first sees every present item as added.
    new ISource<AddRemoveEventArgs<T>> AddRemove { get; }

    ISource<AddRemoveEventArgs<T>> IReadonlyCollectionEvents<T>.AddRemove => AddRemove;

    void IReadonlyCollectionEvents<T>.View(Lifetime lifetime, Action<Lifetime, T> handler) => this.ForEachItem(lifetime, handler);

    new int Count => ((ICollection<T>) this).Count;
  }
#else
  public interface ICollectionEvents<T> : ICollection<T>
  {
    // A new subscriber first sees every present item as added.
    ISource<AddRemoveEventArgs<T>> AddRemove { get; }
  }
#endif
}
