// Stands in for the host platform's icon made of an icon and its overlays.
using System.Linq;
using JetBrains.UI.Icons;

namespace JetBrains.Application.UI.Icons.ComposedIcons;

public sealed class CompositeIconId : IconId
{
  private CompositeIconId(IconId[] icons) : base(string.Join("+", icons.Select(i => i.Name))) => Icons = icons;

  public IconId[] Icons { get; }

  public IconId[] Parts => Icons;

  public static IconId Compose(params IconId[] icons) => icons.Length == 1 ? icons[0] : new CompositeIconId(icons);
}
