/*
 * Keeps the frontend's disk-management tab in step with the ShowDiskManagementTab setting. The
 * setting is mirrored into the host's enabled flag. Each value change either publishes a newly
 * built tab model or clears it.
 */
using JetBrains.Application.Threading;
using JetBrains.Application.UI.ActionsRevised.Loader;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.Common.SnapshotManagement;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DotTrace.Ide.Rider.Settings;
using JetBrains.Lifetimes;
using JetBrains.IDE.UI.Extensions.Properties;
using JetBrains.ProjectModel;

namespace JetBrains.DotTrace.Ide.Rider.SolutionComponents.Local.Snapshot
{
  [SolutionComponent]
  public class RiderDotTraceDiskManagementTabController
  {
    public RiderDotTraceDiskManagementTabController(Lifetime lifetime,
      RiderDotTraceHost host,
      IShellLocks locks,
      IRecentSnapshotsCollection snapshotsCollection,
      ActionGroupHost actionHost, 
      IActionDefs actionDefs,
      BeControlsDataRuleProvider rootDataRuleProvider, 
      IOptionsDialogViewOwner optionsUtils,
      IRiderViewSettingsProvider riderViewSettingsProvider)
    {
      riderViewSettingsProvider.ShowDiskManagementTab.BindToRd(lifetime, host.RdHost.DiskManagementTabIsEnabled);
      riderViewSettingsProvider.ShowDiskManagementTab.SubscribeWithLifetimeSafe(lifetime, (settingLifetime, value) =>
        {
          // The tab is built on the lifetime the callback gets for this value, not on the
          // component lifetime. A false value publishes null instead of a tab.
          host.RdHost.DiskManagementTab.Value = value
            ? new RiderDotTraceDiskManagementTab(settingLifetime,
              locks,
              snapshotsCollection,
              actionHost, 
              actionDefs,
              rootDataRuleProvider, 
              optionsUtils).Data : null;
        });
    }
  }
}
