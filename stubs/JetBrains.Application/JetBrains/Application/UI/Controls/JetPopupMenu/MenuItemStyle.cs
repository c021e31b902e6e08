// Stands in for the IDE's popup menu item styles.
namespace JetBrains.Application.UI.Controls.JetPopupMenu;

public enum MenuItemStyle
{
  None,
  Enabled
}
