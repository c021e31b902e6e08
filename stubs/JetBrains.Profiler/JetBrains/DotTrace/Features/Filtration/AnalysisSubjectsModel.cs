// Stands in for the profiler libraries' filter of what a snapshot view analyses (its events): one of the items is chosen,
// the first by default.
using System.Collections.Generic;
using System.Linq;
using JetBrains.Common.Util.DataPipes;

namespace JetBrains.DotTrace.Features.Filtration;

public sealed class AnalysisSubjectsModel
{
  private readonly IDataController<int> mySelected = DataProviders.Create(0);

  public AnalysisSubjectsModel(string tooltip, IReadOnlyList<string> subjects)
  {
    Tooltip = tooltip;
    Items = subjects.Select((subject, i) => new FilterItem(new FilterNameModel(subject, null, DataProviders.CreateConst<string>(null)),
      mySelected.Transform(selected => selected == i), () => mySelected.Value = i)).ToList();
    HeaderProvider = mySelected.Transform(i => i < subjects.Count ? subjects[i] : null);
    IsDefaultAnalysisSubject = mySelected.Transform(i => i == 0);
  }

  public bool IsEmpty => Items.Count == 0;

  public string Tooltip { get; }

  public IReadOnlyList<FilterItem> Items { get; }

  public IDataProvider<string> HeaderProvider { get; }

  public IDataProvider<bool> IsDefaultAnalysisSubject { get; }

  public void Clear() => mySelected.Value = 0;
}
