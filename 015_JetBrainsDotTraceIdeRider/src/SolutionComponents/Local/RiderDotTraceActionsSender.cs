/*
 * Solution component whose constructor sends six dotTrace action groups to the frontend through
 * RiderActionGroupHost: the call tree context menu, four snapshot-list and disk-management menus,
 * and the icicle group. Every group is sent with the same DotTraceTransformer, so the shortcut
 * text it sets applies wherever those actions appear. The class has no other members.
 */
using JetBrains.Application;
using JetBrains.Application.Parts;
using JetBrains.Application.UI.ActionsRevised.Loader;
using JetBrains.Collections.Viewable;
using JetBrains.DotTrace.Features.Actions.CallTree;
using JetBrains.DotTrace.Features.Actions.Icicle;
using JetBrains.IDE.UI;
using JetBrains.IDE.UI.Extensions.Properties;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.RdBackend.Common.Features.Actions.AsyncActions;
using JetBrains.Rider.Backend.Features.Actions;

namespace JetBrains.DotTrace.Ide.Rider.SolutionComponents.Local
{
  [SolutionComponent(Instantiation.ContainerAsyncReadyButNotOpened)]
  public class RiderDotTraceActionsSender
  {
    public RiderDotTraceActionsSender(IActionDefs actionDefs, RiderActionGroupHost riderActionGroupHost, IconHostBase iconHostBase)
    {
      // A single transformer instance is shared by all six groups.
      var transformer = new DotTraceTransformer(iconHostBase, actionDefs);
      riderActionGroupHost.SendGroupId(actionDefs.GetActionId<CallTreeContextMenu>(), transformer);
      
      // These four groups are looked up from types in the Ide.Rider.Actions namespace, while the
      // call tree and icicle groups use the feature-level types.
      riderActionGroupHost.SendGroupId(actionDefs.GetActionId<Ide.Rider.Actions.RiderSnapshotListContextMenu>(), transformer);
      riderActionGroupHost.SendGroupId(actionDefs.GetActionId<Ide.Rider.Actions.RiderSnapshotListOpenFromDialog>(), transformer);
      riderActionGroupHost.SendGroupId(actionDefs.GetActionId<Ide.Rider.Actions.RiderControllerSnapshotListContextMenu>(), transformer);
      riderActionGroupHost.SendGroupId(actionDefs.GetActionId<Ide.Rider.Actions.RiderDiskManagementContextMenu>(), transformer);
      riderActionGroupHost.SendGroupId(actionDefs.GetActionId<IcicleActionGroup>(), transformer);

    }
  }
}
