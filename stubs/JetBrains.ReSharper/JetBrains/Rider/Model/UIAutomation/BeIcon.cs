// Stands in for the IDE's UI model of an icon.
using JetBrains.UI.Icons;

namespace JetBrains.Rider.Model.UIAutomation;

public class BeIcon : BeControl
{
  public BeIcon(IconId icon) => Icon = icon;

  public BeIcon(IconModel model) => Model = model;

  public IconId Icon { get; }

  public IconModel Model { get; }
}
