using JetBrains.Application.UI.Controls.JetPopupMenu;
using JetBrains.Common.Util.Events;
using JetBrains.Common.Util.Metadata;
using JetBrains.DotTrace.Ide.Core.Common.Helpers.Actions;
using JetBrains.DotTrace.DataStructures;
using JetBrains.DotTrace.DataStructures.Navigation;
using JetBrains.DotTrace.DataStructures.Snapshot;

namespace JetBrains.DotTrace.Ide.Core.Common.SnapshotComponents;

/// <summary>
/// Fallback used when no richer navigation is available. Every navigation attempt only reports that
/// code navigation is unavailable.
/// </summary>
[SnapshotComponent]
public class NavigateToCodeBase : INavigateToCode
{
  private readonly JetPopupMenus myPopupMenus;

  public NavigateToCodeBase(JetPopupMenus popupMenus)
  {
    myPopupMenus = popupMenus;
  }

  public virtual bool CanNavigate(FunctionUIDm fuid)
  {
    return NavigateToCodeHelpers.CanNavigate(fuid);
  }

  public virtual void Navigate(FunctionUIDm fuid, bool transferFocus)
  {
    NavigationMessages.ShowResharperUnavailable(myPopupMenus);
  }

  /// <summary>
  /// Silent navigation does nothing here, and no message is shown.
  /// </summary>
  public virtual void NavigateToSingleMatchSilently(FunctionUIDm fuid)
  {
  }
}
