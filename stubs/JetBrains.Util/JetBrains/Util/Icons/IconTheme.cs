// Stands in for the platform's icon theme: the aspects (colour scheme, product) an icon is drawn for, kept in priority order.
using System.Linq;

namespace JetBrains.Util.Icons;

public sealed class IconTheme
{
  private IconTheme(IconThemeAspect[] aspects) => Aspects = aspects;

  public IconThemeAspect[] Aspects { get; }

  public static IconTheme FromAspectsUnsorted(params IconThemeAspect[] aspects) =>
    new(aspects.OrderByDescending(aspect => aspect.Priority).ToArray());

  public override string ToString() => string.Join(",", Aspects.Select(aspect => aspect.Value));
}
