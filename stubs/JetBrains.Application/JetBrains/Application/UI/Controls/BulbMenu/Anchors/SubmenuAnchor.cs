// Stands in for the host platform's bulb menu place that opens a submenu with its own text and icon.
using JetBrains.UI.Icons;

namespace JetBrains.Application.UI.Controls.BulbMenu.Anchors;

public sealed class SubmenuAnchor : IAnchor
{
  public SubmenuAnchor(IAnchor parent, string text, IconId icon)
  {
    Parent = parent;
    Text = text;
    Icon = icon;
  }

  public IAnchor Parent { get; }

  public string Text { get; }

  public IconId Icon { get; }
}
