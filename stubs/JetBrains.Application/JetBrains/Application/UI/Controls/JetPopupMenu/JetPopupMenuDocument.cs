// Stands in for the IDE's content of a popup menu: its items container.
namespace JetBrains.Application.UI.Controls.JetPopupMenu;

public class JetPopupMenuDocument
{
  public JetPopupMenuItemsContainer ItemsContainer { get; } = new();
}
