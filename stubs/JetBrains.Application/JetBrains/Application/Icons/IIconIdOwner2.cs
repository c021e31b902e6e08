// Stands in for the host platform's store that draws the icons it owns for a theme.
using JetBrains.UI.Icons;
using JetBrains.Util.Icons;

namespace JetBrains.Application.Icons;

public interface IIconIdOwner2
{
  TiImage TryGetImage2(IconId icon, IconTheme theme, object? options);
}
