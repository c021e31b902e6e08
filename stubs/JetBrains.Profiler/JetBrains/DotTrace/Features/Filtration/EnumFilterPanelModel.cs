// Stands in for the profiler libraries' filter by a set of values (threads, modules...), each with the measure under it:
// the values ordered by measure, each value's share of the total, the values chosen.
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Common.Util.Units;
using JetBrains.DotTrace.DataStructures.CallTree;

namespace JetBrains.DotTrace.Features.Filtration;

public sealed class EnumFilterPanelModel<TKey, TPayload> where TPayload : struct, ICallTreePayload<TPayload>
{
  public EnumFilterPanelModel(FilterHeader header, IReadOnlyDictionary<TKey, TPayload> payloads)
  {
    Header = header;
    var total = payloads.Values.Sum(p => p.Value);
    OrderedKeys = DataProviders.CreateConst<IReadOnlyList<object>>(payloads.OrderByDescending(p => p.Value.Value).Select(p => (object) p.Key).ToList());
    FilteredValuePresenter = key => DataProviders.CreateConst(FilterPresentationModel.TextWithTooltip(key.ToString(), null));
    ItemModelGenerator = key => new EnumFilterItemModel<TKey>(key, SelectedKeys, payloads[key].ToString(),
      new Percents(total > 0 ? payloads[key].Value * 100 / total : 0));
  }

  public FilterHeader Header { get; }

  public FilterKeySelection<TKey> SelectedKeys { get; } = new();

  public IDataProvider<IReadOnlyList<object>> OrderedKeys { get; }

  public Func<TKey, IDataProvider<FilterPresentationModel>> FilteredValuePresenter { get; }

  public Func<TKey, EnumFilterItemModel<TKey>> ItemModelGenerator { get; }
}
