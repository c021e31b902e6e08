// Stands in for the IDE's description of a popup menu item: text, icon, text at the right and style.
using JetBrains.UI.Icons;
using JetBrains.UI.RichText;

namespace JetBrains.Application.UI.Controls.JetPopupMenu;

public class MenuItemDescriptor
{
  public MenuItemDescriptor(object key) => Key = key;

  public object Key { get; }

  public RichText Text { get; set; } = "";

  public IconId Icon { get; set; }

  public RichText ShortcutText { get; set; }

  public MenuItemStyle Style { get; set; }
}
