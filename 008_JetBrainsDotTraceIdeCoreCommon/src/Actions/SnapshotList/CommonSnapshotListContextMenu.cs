/*
 * Declares the snapshot list context menu as an action group. The constructor parameters list the
 * group's items in order, so the constructor body needs no code.
 */
using JetBrains.Application.UI.ActionSystem.ActionsRevised.Menu;
using JetBrains.Common.SnapshotManagement.Actions;
using JetBrains.DotTrace.Ide.Core.Common.Actions;

namespace JetBrains.DotTrace.Ide.Core.Common.Actions.SnapshotList
{
  [ActionGroup]
  public class CommonSnapshotListContextMenu : IAction
  {
    public CommonSnapshotListContextMenu(IdeOpenInViewerActionGroup a1,
      SaveTempArtifactAction a3,
      ShowInExplorerAction a4,
      ShowUnpackedInExplorerAction a5,
      RemoveFromListAction a6)
    {
    }
  }
}
