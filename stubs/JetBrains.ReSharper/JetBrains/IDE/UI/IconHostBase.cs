// Stands in for the IDE's icon service of the frontend.
using JetBrains.Rider.Model;
using JetBrains.UI.Icons;

namespace JetBrains.IDE.UI;

public class IconHostBase
{
  public IconModel Transform(IconId icon) => new IconModel(icon.Name);
}
