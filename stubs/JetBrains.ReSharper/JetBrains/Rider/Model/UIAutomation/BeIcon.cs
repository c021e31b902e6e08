// Stands in for the IDE's UI model of an icon.
using JetBrains.UI.Icons;

namespace JetBrains.Rider.Model.UIAutomation;

public class BeIcon : BeControl
{
  public BeIcon(IconId icon) => Icon = icon;

  public IconId Icon { get; }
}
