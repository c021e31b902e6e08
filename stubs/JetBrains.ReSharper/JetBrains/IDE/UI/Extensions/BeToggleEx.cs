// Stands in for the IDE's helpers that make labels with icons and toggle buttons.
using JetBrains.Lifetimes;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.UI.Icons;

namespace JetBrains.IDE.UI.Extensions;

public static class BeToggleEx
{
  public static BeIcon GetIcon(this IconId icon, IIconHost iconHost) => new(icon);

  // The frontend here shows the text only.
  public static BeLabel GetBeLabel(this string text, BeIcon icon) => new(text);

  public static BeToggleButton GetToggleButton(this BeControl label, Lifetime lifetime, string tooltip) => new(label, tooltip);
}
