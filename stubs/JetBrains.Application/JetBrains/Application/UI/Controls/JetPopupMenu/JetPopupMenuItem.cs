// Stands in for the IDE's popup menu item made by the program with its description.
namespace JetBrains.Application.UI.Controls.JetPopupMenu;

public class JetPopupMenuItem
{
  public JetPopupMenuItem(object key, MenuItemDescriptor descriptor)
  {
    Key = key;
    Descriptor = descriptor;
  }

  public object Key { get; }

  public MenuItemDescriptor Descriptor { get; }
}
