/*
 * A per-snapshot component whose rules all come from RiderBeControlsDataRuleProvider. It
 * implements IRiderDataRuleProviderPerSnapshot, so RiderDataRuleProvider finds it among the active
 * snapshot's components rather than through an explicit Add call. It also implements
 * IRiderBackendActionTimestampDataRuleProvider, which the timestamp overload of GetDataRules casts
 * every provider to, so it can be enumerated there without an InvalidCastException.
 */
using JetBrains.ActionManagement;
using JetBrains.Application.Parts;
using JetBrains.Common.Util.Shell;
using JetBrains.DotTrace.DataStructures.Discovery.Provider;
using JetBrains.DotTrace.DataStructures.Snapshot;
using JetBrains.DotTrace.DataStructures.Snapshot.SnapshotType;
using JetBrains.DotTrace.DataStructures.Snapshot.SnapshotType.Editor;
using JetBrains.DotTrace.DataStructures.Snapshot.SnapshotType.Properties;
using JetBrains.DotTrace.DataStructures.Snapshot.SnapshotType.Snapshot;
using JetBrains.DotTrace.DataStructures.Snapshot.SnapshotType.Snapshot.ComponentState;
using JetBrains.DotTrace.DataStructures.Tracker;
using JetBrains.DotTrace.Features.Controls.CallTree.Actions;
using JetBrains.DotTrace.Features.View.TopMethods.Actions;
using JetBrains.DotTrace.Ide.Rider.ShellComponents;
using JetBrains.Platform.RdFramework.Actions.Backend;
using JetBrains.RdBackend.Common.Features.Actions.AsyncActions.DataRules.Providers;

namespace JetBrains.DotTrace.Ide.Rider.SnapshotComponents.Local.Features
{
  [SnapshotComponent(Instantiation.ContainerAsyncPrimaryThread)]
  public class SnapshotDataRulesProvider : RiderBeControlsDataRuleProvider, IRiderDataRuleProviderPerSnapshot,
    IRdDataRuleProvider, IRiderBackendActionTimestampDataRuleProvider
  {
    /// <summary>
    /// Takes no dependencies and registers itself nowhere; the snapshot component container is how
    /// it is found.
    /// </summary>
    public SnapshotDataRulesProvider()
    {
    }
  }
}
