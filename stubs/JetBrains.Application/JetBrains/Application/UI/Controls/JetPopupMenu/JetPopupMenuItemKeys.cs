// Stands in for the IDE's keys of a popup menu's items, in the order shown.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace JetBrains.Application.UI.Controls.JetPopupMenu;

public class JetPopupMenuItemKeys : List<object>
{
  // Keys of any type, values boxed.
  public void AddRange(IEnumerable keys) => base.AddRange(keys.Cast<object>());
}
