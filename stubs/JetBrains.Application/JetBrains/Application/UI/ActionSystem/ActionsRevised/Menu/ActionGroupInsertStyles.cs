// Stands in for the host platform's ways a group of actions is shown in a menu: inline, or as a submenu.
namespace JetBrains.Application.UI.ActionSystem.ActionsRevised.Menu;

public enum ActionGroupInsertStyles
{
  None,
  Submenu,
  Embedded,
}
