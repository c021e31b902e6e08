// Stand-in for the platform's live collection whose subscribers see items added and removed.
using System.Collections.Generic;
using JetBrains.Collections.Viewable;

namespace JetBrains.DataFlow
{
  public interface ICollectionEvents<T> : ICollection<T>
  {
    // A new subscriber first sees every present item as added.
    ISource<AddRemoveEventArgs<T>> AddRemove { get; }
  }
}
