/*
 * Shows a text message as the only content of a modal popup menu, placed at the popup position the
 * calling data context supplies.
 */
using JetBrains.Annotations;
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.Controls;
using JetBrains.Application.UI.Controls.JetPopupMenu;
using JetBrains.Application.UI.DataContext;
using JetBrains.ReSharper.Resources.Shell;

namespace JetBrains.DotTrace.Ide.Core.Common.Navigation.Extensions
{
  public static class DataContextMessageEx
  {
    /// <summary>
    /// Shows the message as the banner of an empty popup anchored to the invoking context.
    /// </summary>
    public static void ShowContextMessage([NotNull] this IDataContext context, string message)
    {
      var popupMenus = Shell.Instance.GetComponent<JetPopupMenus>();
      // The menu gets no items, so this mode makes the banner its whole content.
      popupMenus.ShowModal(JetPopupMenu.ShowWhen.NoItemsBannerIfNoItems, (_, menu) =>
      {
        // Anchors the popup to the invoking context.
        menu.PopupWindowContextSource = context.GetData(UIDataConstants.PopupWindowContextSource);
        menu.NoItemsBanner = WindowlessControlAutomation.Create(message);
      });
    }
  }
}
