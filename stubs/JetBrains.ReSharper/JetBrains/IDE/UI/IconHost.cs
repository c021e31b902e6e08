// Stands in for the IDE's icon host of a UI process: the frontend draws the icons, so it hands on only their names.
using JetBrains.Rider.Model;
using JetBrains.UI.Icons;

namespace JetBrains.IDE.UI;

public sealed class IconHost : IIconHost
{
  public IconModel? Transform(IconId? icon) => icon == null ? null : new IconModel(icon.Name);
}
