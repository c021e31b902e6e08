/*
 * Reports navigation failures in one of two ways. The first is status bar text; the second is a
 * modal popup menu whose empty-list banner carries the message.
 */
using JetBrains.Annotations;
using JetBrains.Application.StdApplicationUI.StatusBars;
using JetBrains.Application.UI.Controls;
using JetBrains.Application.UI.Controls.JetPopupMenu;
using JetBrains.DotTrace.Ide.Core.Common.Resources;

namespace JetBrains.DotTrace.Ide.Core.Common.Helpers.Actions
{
  public static class NavigationMessages
  {
    public static void ShowNoSourceFound([NotNull] IStatusBar statusBar)
    {
      // Clearing first ensures the new text replaces any earlier status message.
      statusBar.ClearText();
      statusBar.SetText(Strings.Navigation_NoSourceCodeFound, true);
    }

    public static void ShowMultipleDestinations([NotNull] IStatusBar statusBar)
    {
      statusBar.ClearText();
      statusBar.SetText(Strings.Navigation_MoreThanOneDestinationIsFound, true);
    }

    public static void ShowResharperUnavailable([CanBeNull] JetPopupMenus jetPopupMenus)
    {
      ShowErrorInPopup(jetPopupMenus, Strings.Navigation_ReSharperIsRequired);
    }

    private static void ShowErrorInPopup([CanBeNull] JetPopupMenus jetPopupMenus, string errorText)
    {
      // A null popup menu service makes this a silent no-op, so no message is shown at all.
      jetPopupMenus?.ShowModal(JetPopupMenu.ShowWhen.IfNoActiveMode, (lifetime, menu) =>
      {
        menu.NoItemsBanner = WindowlessControlAutomation.Create(errorText);
      });
    }

    /// <summary>
    /// Popup overload of the status bar method above; despite the NotNull mark, it goes through the
    /// null-tolerant helper.
    /// </summary>
    public static void ShowNoSourceFound([NotNull] JetPopupMenus jetPopupMenus)
    {
      ShowErrorInPopup(jetPopupMenus, Strings.Navigation_NoSourceCodeFound);
    }
  }
}
