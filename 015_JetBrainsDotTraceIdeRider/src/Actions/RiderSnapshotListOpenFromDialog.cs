using JetBrains.Application.UI.ActionSystem.ActionsRevised.Menu;
using JetBrains.DotTrace.Ide.Core.Common.Actions.SnapshotList;

namespace JetBrains.DotTrace.Ide.Rider.Actions
{
  /// <summary>
  /// The group of the snapshot list's open-from-dialog button: the open-in-viewer actions.
  /// </summary>
  [ActionGroup]
  public class RiderSnapshotListOpenFromDialog : IAction
  {
    public RiderSnapshotListOpenFromDialog(IdeOpenInViewerActionGroup openInViewer)
    {
    }
  }
}
