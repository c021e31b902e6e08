// Stands in for the viewable-collections library's IViewableMap: a dictionary whose watchers see its entries and every change.
using System.Collections.Generic;

namespace JetBrains.Collections.Viewable
{
  public interface IViewableMap<TK, TV> : IDictionary<TK, TV>, ISource<MapEvent<TK, TV>>
  {
  }
}
