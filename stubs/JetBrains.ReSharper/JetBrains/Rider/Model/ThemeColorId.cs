// Stands in for the IDE model's reference to a colour of the current theme.
namespace JetBrains.Rider.Model;

public sealed record ThemeColorId(string Name)
{
  public ThemeColorId(ColorId colorId) : this(colorId.ToString())
  {
  }
}
