// Stand-in for the platform's live list whose subscribers see items added and removed.
using System.Collections.Generic;
using JetBrains.Collections.Viewable;

namespace JetBrains.DataFlow
{
  public interface IListEvents<T> : ICollectionEvents<T>, IList<T>
  {
  }
}
