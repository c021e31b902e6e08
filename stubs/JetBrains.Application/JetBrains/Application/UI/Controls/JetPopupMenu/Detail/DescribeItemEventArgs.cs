// Stands in for the IDE's request to describe a popup menu item: its key and the description to fill.
namespace JetBrains.Application.UI.Controls.JetPopupMenu.Detail;

public class DescribeItemEventArgs
{
  public DescribeItemEventArgs(object key)
  {
    Key = key;
    Descriptor = new MenuItemDescriptor(key);
  }

  public object Key { get; }

  public MenuItemDescriptor Descriptor { get; }
}
