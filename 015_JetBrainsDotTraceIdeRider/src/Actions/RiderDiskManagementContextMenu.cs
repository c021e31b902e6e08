using JetBrains.Application.UI.ActionSystem.ActionsRevised.Menu;
using JetBrains.DotTrace.Ide.Core.Common.Actions.DiskManagement;

namespace JetBrains.DotTrace.Ide.Rider.Actions
{
  /// <summary>
  /// The context menu of the disk-management tab: the common disk-management menu's items.
  /// </summary>
  [ActionGroup]
  public class RiderDiskManagementContextMenu : IAction
  {
    public RiderDiskManagementContextMenu(CommonDiskManagementContextMenu common)
    {
    }
  }
}
