/*
 * Groups disk-management actions into one menu, whose entries are given by the constructor
 * parameters.
 */
using JetBrains.Application.UI.ActionSystem.ActionsRevised.Menu;
using JetBrains.Common.SnapshotManagement.Actions;
using JetBrains.DotTrace.Ide.Core.Common.Actions.SnapshotList;

namespace JetBrains.DotTrace.Ide.Core.Common.Actions.DiskManagement
{
  [ActionGroup]
  public class CommonDiskManagementContextMenu : IAction
  {
    /// <summary>
    /// Parameter order sets entry order: the open-in-viewer group, then save temporary artifact,
    /// then delete from disk.
    /// </summary>
    public CommonDiskManagementContextMenu(IdeOpenInViewerActionGroup openInViewerGroup,
      SaveTempArtifactAction saveTempArtifactAction, DeleteSnapshotFromDiskAction deleteSnapshotAction)
    {
    }
  }
}
