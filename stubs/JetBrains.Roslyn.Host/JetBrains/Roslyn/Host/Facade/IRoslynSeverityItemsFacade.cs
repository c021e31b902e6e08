// Stands in for the worker library's facade of the items the severity settings list.
using System;
using System.Collections.Generic;
using JetBrains.Lifetimes;

namespace JetBrains.Roslyn.Host.Facade;

public interface IRoslynSeverityItemsFacade<T>
{
  /// <summary>
  /// Hands over each set of items with a lifetime that ends when the set is replaced.
  /// </summary>
  void ViewSeverityItems(Lifetime lifetime, Action<Lifetime, IEnumerable<RoslynSeverityItemInfo<T>>> viewer);
}
