// Stands in for the coverage engine's nodes the user excluded from a snapshot's tree.
using JetBrains.DataFlow;

namespace JetBrains.dotCover.EntryPoints.Legacy.Filtering.Presenters.Interface;

public interface IManualFilterFeaturePresenter
{
  ISimpleSignal ExcludedNodesChanged { get; }

  bool HasManuallyExcludedNodes { get; }

  void ResetManuallyExcludedNodes();
}
