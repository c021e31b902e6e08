// Stands in for the IDE's service handing icons to the frontend.
using JetBrains.Rider.Model;
using JetBrains.UI.Icons;

namespace JetBrains.Rider.Backend.Platform.Icons;

public class IconHost : JetBrains.IDE.UI.IIconHost
{
  public IconModel? Transform(IconId? icon) => icon == null ? null : new IconModel(icon.Name);
}
