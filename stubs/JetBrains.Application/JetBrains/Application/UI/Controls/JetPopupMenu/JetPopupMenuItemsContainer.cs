// Stands in for the IDE's items of a popup menu, with the filters that limit what is shown.
using System.Collections.Generic;

namespace JetBrains.Application.UI.Controls.JetPopupMenu;

public class JetPopupMenuItemsContainer
{
  public List<object> Filters { get; } = new();
}
