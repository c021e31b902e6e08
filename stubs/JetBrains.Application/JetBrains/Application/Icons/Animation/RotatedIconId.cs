// Stands in for the host platform's icon shown turning (a progress spinner), made from a still icon.
using JetBrains.UI.Icons;

namespace JetBrains.Application.Icons.Animation;

public sealed class RotatedIconId : IconId
{
  public RotatedIconId(IconId staticIcon) : base(staticIcon.Name + "@rotated") => StaticIcon = staticIcon;

  public IconId StaticIcon { get; }
}
