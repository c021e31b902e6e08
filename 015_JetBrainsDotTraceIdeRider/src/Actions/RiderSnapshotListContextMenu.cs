using JetBrains.Application.UI.ActionSystem.ActionsRevised.Menu;
using JetBrains.DotTrace.Ide.Core.Common.Actions.SnapshotList;

namespace JetBrains.DotTrace.Ide.Rider.Actions
{
  /// <summary>
  /// The context menu of the solution's snapshot list: the common snapshot-list menu's items. The frontend asks for it by
  /// its action id.
  /// </summary>
  [ActionGroup]
  public class RiderSnapshotListContextMenu : IAction
  {
    public RiderSnapshotListContextMenu(CommonSnapshotListContextMenu common)
    {
    }
  }
}
