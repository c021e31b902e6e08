// Stands in for the IDE's popup menu item styles.
namespace JetBrains.Application.UI.Controls.JetPopupMenu;

[System.Flags]
public enum MenuItemStyle
{
  None,
  Enabled,
  Separator = 2,
  CheckableGroup = 4,
  BoldText = 8,
  StickyFloatingWindow = 16
}
