// Stands in for the IDE's gutter mark drawn as an icon, with its place and actions in the bulb menu.
using System.Collections.Generic;
using JetBrains.Application.UI.Controls.BulbMenu.Anchors;
using JetBrains.Application.UI.Controls.BulbMenu.Items;
using JetBrains.UI.Icons;

namespace JetBrains.TextControl.DocumentMarkup;

public abstract class IconGutterMarkType
{
  protected IconGutterMarkType(IconId icon) => Icon = icon;

  public IconId Icon { get; }

  public abstract IAnchor Priority { get; }

  public abstract IEnumerable<BulbMenuItem> GetBulbMenuItems(IHighlighter highlighter);
}
