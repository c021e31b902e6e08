// Stands in for the profiler libraries' values chosen in a filter; none chosen means the filter is off.
using System.Collections.Generic;
using JetBrains.Common.Util.DataPipes;

namespace JetBrains.DotTrace.Features.Filtration;

public sealed class FilterKeySelection<TKey>
{
  private readonly IDataController<IReadOnlyCollection<TKey>> mySelected = DataProviders.Create<IReadOnlyCollection<TKey>>(new TKey[0]);

  public IDataProvider<IReadOnlyCollection<TKey>> Provider => mySelected;

  public int Count => mySelected.Value.Count;

  public bool Contains(TKey key) => new HashSet<TKey>(mySelected.Value).Contains(key);

  public void SelectOne(TKey key) => mySelected.Value = new[] { key };

  public void Clear() => mySelected.Value = new TKey[0];
}
