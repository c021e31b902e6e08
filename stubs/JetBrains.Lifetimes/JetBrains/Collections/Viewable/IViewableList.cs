// Stands in for the viewable-collections library's IViewableList: a list whose watchers see its items and every change.
using System.Collections.Generic;

namespace JetBrains.Collections.Viewable
{
  public interface IViewableList<T> : IList<T>, ISource<ListEvent<T>>
  {
  }
}
