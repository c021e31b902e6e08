// Stands in for the profiler libraries' builder of a snapshot's filters panel: it asks its subclass for a view model of each
// filter (the analysis subjects, the toggles, the filters by values, the call tree's) and then for the panel holding them.
using System.Collections.ObjectModel;
using System.Linq;
using JetBrains.Common.Util;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Common.Util.Memoization;
using JetBrains.DotTrace.DataStructures.CallTree;
using JetBrains.DotTrace.DataStructures.Filters;
using JetBrains.DotTrace.DataStructures.Other;
using JetBrains.DotTrace.Features.Filtration;
using JetBrains.DotTrace.Features.Filtration.InstantiatedFilters;
using JetBrains.DotTrace.Features.Metadata;
using JetBrains.Lifetimes;

namespace JetBrains.DotTrace.Features.SnapshotComponents.Local.Common.Filters;

public abstract class FiltersPanelBuilder
{
  private readonly FilterRadioGroup myAnalysisSubjectGroup;
  private readonly InstantiatedFilters myFilters;

  protected FiltersPanelBuilder(DataPipeLifetime lifetime, IMethodPrinter methodPrinter,
    ICacheProviderContainer<IAccessor<IMetadataReaderMerged>> metadataReaderAccessor, FilterRadioGroup analysisSubjectGroup,
    IDataContainer<FilterPresentationMode> threadFilterMode, IDataProvider<SelectedRangeType> selectedRange, InstantiatedFilters filters)
  {
    Lifetime = lifetime.Lifetime;
    myAnalysisSubjectGroup = analysisSubjectGroup;
    myFilters = filters;
  }

  protected Lifetime Lifetime { get; }

  protected object Build()
  {
    var items = new ObservableCollection<object>();
    void Add(object viewModel)
    {
      if (viewModel != null) items.Add(viewModel);
    }

    Add(BuildAnalysisSubjectsViewModel(new AnalysisSubjectsModel("What the views analyse", myAnalysisSubjectGroup?.Subjects ?? new string[0])));
    foreach (var toggle in myFilters.ToggleFilters) Add(BuildToggleFilterViewModel(toggle));
    foreach (var (key, model) in myFilters.EnumFilters) Add(BuildEnumFilterViewModel(key, model));
    Add(BuildCallTreeFilterViewModel(myFilters.CallTree));
    return BuildPanelViewModel(items);
  }

  protected abstract object BuildAnalysisSubjectsViewModel(AnalysisSubjectsModel analysisSubjectsModel);

  protected abstract object BuildPanelViewModel(ObservableCollection<object> panelItemViewModels);

  protected abstract object BuildToggleFilterViewModel(ToggleFilterInfo model);

  protected abstract int EnumFilterTopElementsCount(ExpanderKey filterExpanderKey);

  protected abstract object BuildEnumFilterViewModel<TKey, TPayload>(ExpanderKey expanderKey, EnumFilterPanelModel<TKey, TPayload> model)
    where TPayload : struct, ICallTreePayload<TPayload>;

  protected abstract object BuildCallTreeFilterViewModel(ButtonWithIconModel model);

  protected abstract object BuildSeparator();

  protected abstract object BuildYesNoFilterViewModel<TPayload>(EnumFilterPanelModel<bool, TPayload> model)
    where TPayload : struct, ICallTreePayload<TPayload>;
}
