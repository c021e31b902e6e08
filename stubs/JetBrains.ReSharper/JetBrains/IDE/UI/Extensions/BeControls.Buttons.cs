// Stands in for the IDE's factory of UI model controls: the buttons, grids and split views of tool windows.
using System;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.UI.Icons;

namespace JetBrains.IDE.UI.Extensions;

public static partial class BeControls
{
  public static BeGrid GetEmptyGrid(GridOrientation orientation = GridOrientation.Horizontal) => new(orientation, Array.Empty<BeControl>());

  public static IconModel GetIcon(IconId icon, IconHostBase iconHost) => iconHost.Transform(icon);

  public static BeButton GetButton(string text, Lifetime lifetime, Action onClick, IconModel? icon = null)
  {
    var button = new BeButton(text);
    button.Click.Advise(lifetime, onClick);
    return button;
  }

  public static BeButton GetButton(IconModel icon, Lifetime lifetime, Action onClick, string id)
  {
    // In this stub the id becomes the button's text and the icon is dropped, unlike the IDE's icon
    // button, which shows the icon.
    var button = GetButton(id, lifetime, onClick);
    button.ControlId.Value = id;
    return button;
  }

  public static BeToggleButton GetToggleButton(IconModel icon, Lifetime lifetime, string tooltip) => new(new BeLabel(tooltip), tooltip);

  /// <summary>The handler hears every change of the button's checked state.</summary>
  public static BeToggleButton GetToggleButton(IconModel icon, Lifetime lifetime, string tooltip, string id, Action<bool> onChecked)
  {
    var button = GetToggleButton(icon, lifetime, tooltip);
    button.IsChecked.Advise(lifetime, onChecked);
    return button;
  }

  public static BeToggleButton GetToggleButton(BeControl label, Lifetime lifetime) => new(label, string.Empty);

  public static BeControl GetSplitControl(this BeControl first, BeControl second) => new BeSplitter(first, second);

  // The frontend draws the border; the model stays as it is.
  public static T WithLineBorder<T>(this T control, BeShowBorders borders) where T : BeControl => control;

  public static BeToolbar InToolbar(this BeControl content, string id = "", BeDock dock = BeDock.Top) => new(content, dock);

  /// <summary>
  /// The stub returns the control unchanged, whereas the IDE's version fixes its size.
  /// </summary>
  public static T WithFixedSize<T>(this T control, BeControlSize size, Lifetime lifetime = default) where T : BeControl => control;

  public static T WithColor<T>(this T control, ThemeColorId color) where T : BeControl => control;

  public static T WithColor<T>(this T control, ThemeColorId color, Lifetime lifetime) where T : BeControl => control;
}
