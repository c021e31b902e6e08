/*
 * Handles double-click and Enter on a call-tree node by navigating to that function's source. The
 * constructor derives a sink from the active snapshot's component container. For each container,
 * the sink holds a Snapshot wrapping the container's INavigateToCode component, which may be
 * missing. Available and Execute both read that sink's current value. A null sink value means
 * there is no snapshot, and Execute does nothing. A snapshot without a navigator shows a message
 * instead.
 */
using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.Controls.JetPopupMenu;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DotTrace.Ide.Core.Common.Helpers.Actions;
using JetBrains.DotTrace.DataStructures.Resources;
using JetBrains.DotTrace.DataStructures.CallTree.Actions;
using JetBrains.DotTrace.DataStructures.Navigation;
using JetBrains.DotTrace.DataStructures.ViewModelSharedInterfaces;
using JetBrains.Lifetimes;

namespace JetBrains.DotTrace.Ide.Core.Common.ShellComponents
{
  [ShellComponent]
  public class IdeDoubleClickAndEnterLogic : IDoubleClickAndEnterLogic
  {
    private readonly JetPopupMenus myPopupMenus;
    private readonly IDataSink<Snapshot> myCurrentSnapshot;

    public IdeDoubleClickAndEnterLogic(Lifetime lifetime, JetPopupMenus popupMenus, IActiveSnapshotComponentTracker activeSnapshotComponentTracker)
    {
      myPopupMenus = popupMenus;
      myCurrentSnapshot = activeSnapshotComponentTracker
        .Provider.TransformSafe(c => new Snapshot { NavigateToCode = c.TryGetComponent<INavigateToCode>() }, null)
        .ToSink(lifetime);
    }

    public bool ShowActionInMenu => true;

    public virtual string GetActionText() => UIResources.CallTree_NavigateToCode_ActionText;

    public bool Available(CurrentSelection selection)
    {
      // A missing snapshot, missing navigator or refused node all make the comparison with true
      // fail, so the action is unavailable unless a node is selected and the navigator accepts it.
      return selection.SelectedUid.HasValue && myCurrentSnapshot.Value?.NavigateToCode?.CanNavigate(selection.SelectedUid.Value) == true;
    }

    public void Execute(IDataContext context)
    {
      if (myCurrentSnapshot.Value == null)
        return;
      // A snapshot exists but has no navigator, which is reported to the user rather than ignored
      // like the no-snapshot case above.
      if (myCurrentSnapshot.Value.NavigateToCode == null)
      {
        NavigationMessages.ShowResharperUnavailable(myPopupMenus);
        return;
      }
      var sel = context.GetCurrentCallTreeSelection();
      // The selection is read from the data context, not from the selection passed to Available;
      // navigation never transfers focus here.
      if (sel.SelectedUid.HasValue)
        myCurrentSnapshot.Value.NavigateToCode.Navigate(sel.SelectedUid.Value, false);
    }

    private class Snapshot
    {
      public INavigateToCode NavigateToCode;
    }
  }
}
