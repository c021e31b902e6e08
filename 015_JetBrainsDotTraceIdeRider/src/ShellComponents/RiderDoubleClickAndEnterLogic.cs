/*
 * Reuses the IDE's double-click and Enter handling, passing all dependencies unchanged to the base
 * class. Only the action text shown to the user is overridden.
 */
using JetBrains.Application;
using JetBrains.Application.Parts;
using JetBrains.Application.UI.Controls.JetPopupMenu;
using JetBrains.DotTrace.DataStructures.Resources;
using JetBrains.DotTrace.DataStructures.ViewModelSharedInterfaces;
using JetBrains.DotTrace.Ide.Core.Common.ShellComponents;
using JetBrains.Lifetimes;

namespace JetBrains.DotTrace.Ide.Rider.ShellComponents
{
  [ShellComponent(Instantiation.DemandAnyThreadSafe)]
  public class RiderDoubleClickAndEnterLogic : IdeDoubleClickAndEnterLogic
  {
    public RiderDoubleClickAndEnterLogic(Lifetime lifetime, JetPopupMenus popupMenus, IActiveSnapshotComponentTracker activeSnapshotComponentTracker)
      : base(lifetime, popupMenus, activeSnapshotComponentTracker)
    {
    }

    public override string GetActionText()
    {
      // Localized jump-to-source text from the UI resources.
      return UIResources.RiderActions_JumpToSource;
    }
  }
}
