// Stands in for the profiler libraries' filters of an opened snapshot and what its filters panel is built with: the
// threads of its call tree as a filter by values, the native code toggle, and the snapshot's analysis subjects (none to choose).
using System.Linq;
using JetBrains.Common.Util;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Common.Util.Memoization;
using JetBrains.Common.Util.Remoting;
using JetBrains.DotTrace.DataStructures.CallTree;
using JetBrains.DotTrace.DataStructures.CallTree.Backend;
using JetBrains.DotTrace.DataStructures.Filters;
using JetBrains.DotTrace.DataStructures.Snapshot;
using JetBrains.DotTrace.Features.Filtration;
using JetBrains.DotTrace.Features.Filtration.InstantiatedFilters;
using JetBrains.DotTrace.Features.Metadata;
using JetBrains.Lifetimes;

namespace JetBrains.DotTrace.Features.SnapshotComponents.Local.Common.Filters;

[SnapshotComponent]
public sealed class SnapshotFilters : IDataContainer<InstantiatedFilters>, IDataContainer<FilterPresentationMode>, IDataContainer<IRemotablePair<DataPipeLifetime>>,
  IAnalysisSubjectContainer, IRemotablePair<DataPipeLifetime>, IMethodPrinter, ICacheProviderContainer<IAccessor<IMetadataReaderMerged>>
{
  private readonly InstantiatedFilters myFilters;
  private readonly DataPipeLifetime myLifetime;

  public SnapshotFilters(Lifetime lifetime, IDataContainer<ICallTree> callTree)
  {
    myLifetime = new DataPipeLifetime(lifetime);
    var threads = new EnumFilterPanelModel<string, TimePayload>(new FilterHeader("Threads", "threads", "Only the calls of the chosen thread"),
      callTree.Data.Roots.ToDictionary(thread => thread.NamePair, thread => thread.Payload));
    var nativeCode = new ToggleFilterInfo(new FilterNameModel("Native code", "Only the calls of native code", DataProviders.CreateConst<string>(null)),
      DataProviders.CreateConst(true));
    myFilters = new InstantiatedFilters(new[] { nativeCode }, new[] { (new ExpanderKey("Threads"), threads) });
  }

  InstantiatedFilters IDataContainer<InstantiatedFilters>.Data => myFilters;

  FilterPresentationMode IDataContainer<FilterPresentationMode>.Data => FilterPresentationMode.Default;

  IRemotablePair<DataPipeLifetime> IDataContainer<IRemotablePair<DataPipeLifetime>>.Data => this;

  DataPipeLifetime IRemotablePair<DataPipeLifetime>.Value => myLifetime;

  // A sampled snapshot has one subject (its time), so the panel offers no choice.
  public FilterRadioGroup AnalysisSubjectGroup { get; } = new();

  // Method names are printed by the call tree itself here, and there is no metadata reader.
  IAccessor<IMetadataReaderMerged> ICacheProviderContainer<IAccessor<IMetadataReaderMerged>>.Value => null;
}
