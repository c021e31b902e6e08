/*
 * Builds the snapshot view model sent to the frontend. The top methods, call tree, filters panel
 * and icicle controls are combined into one BeSnapshot, which is exposed as Data.
 */
using JetBrains.Common.Util.DataPipes.FlowIntoRd;
using JetBrains.DotTrace.Ide.Rider.Settings;
using JetBrains.Lifetimes;
using JetBrains.DotTrace.DataStructures.Snapshot;
using JetBrains.DotTrace.DataStructures.Snapshot.SnapshotType.Snapshot.ComponentState;
using JetBrains.Application.Parts;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.DotTrace.Ide.Rider.SnapshotComponents.Local.Features
{
  [SnapshotComponent(Instantiation.DemandAnyThreadSafe)]
  public class SnapshotViewBuilder : IBeSnapshotBuilder
  {
    /// <summary>
    /// Assigned once in the constructor.
    /// </summary>
    public BeControl Data { get; }

    public SnapshotViewBuilder(Lifetime lifetime,
                               RiderDotTraceTopMethods topMethods,
                               RiderDotTraceCallTree callTree,
                               RiderDotTraceFiltersPanel filtersPanel,
                               RiderDotTraceIcicle icicle,
                               IRiderViewSettingsProvider viewSettings)
    {
      // Argument order follows the BeSnapshot constructor: top methods, call tree, filters panel,
      // icicle.
      var beSnapshot = new BeSnapshot(topMethods.Data,
                                      callTree.Data,
                                      filtersPanel.Data,
                                      icicle.Data);
      // The flame graph and top methods settings flow into the matching BeSnapshot properties for
      // this lifetime, so later changes to the settings reach the frontend.
      viewSettings.ShowFlameGraph.BindToRd(lifetime, beSnapshot.ShowFlameGraph);
      viewSettings.ShowTopMethods.BindToRd(lifetime, beSnapshot.ShowTopMethods);

      Data = beSnapshot;
    }
  }
}
