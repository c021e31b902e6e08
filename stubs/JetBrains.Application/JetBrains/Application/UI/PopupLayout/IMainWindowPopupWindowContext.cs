// Stands in for the IDE's anchor of popups to its main window.
namespace JetBrains.Application.UI.PopupLayout;

public interface IMainWindowPopupWindowContext
{
  PopupWindowContextSource Source { get; }
}
