// Stands in for the IDE's factory of UI model controls.
using System.Collections.Generic;
using System.Linq;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.UI.Icons;
using JetBrains.UI.RichText;

namespace JetBrains.IDE.UI.Extensions;

public static partial class BeControls
{
  public static BeControl GetLinkButton(string text, Lifetime lifetime, System.Action onClick) => new BeLink(text, onClick);

  /// <summary>
  /// The stub ignores the id, tooltip and context, which the IDE's link button carries.
  /// </summary>
  public static BeControl GetLinkButton(string text, Lifetime lifetime, System.Action onClick, string id, object? tooltip, object? context) => new BeLink(text, onClick);

  /// <summary>
  /// The columns' widths are not modelled.
  /// </summary>
  public static BeSpanGrid GetSpanGrid(string columns, BeMarginType margin) => new();

  public static BeGrid GetGrid(GridOrientation orientation, params (BeControl Control, BeSizingType Sizing)[] children) =>
    new(orientation, children.Select(c => c.Control).ToList());

  public static BeGrid GetGrid() => new(GridOrientation.Horizontal, new List<BeControl>());

  public static BeGrid InGrid(this BeControl control, GridOrientation orientation, BeSizingType sizingType, BeMarginType marginType = default) =>
    new(orientation, new List<BeControl> { control });

  public static BeIcon GetBeIcon(IconId icon, IIconHost iconHost) => new(icon);

  public static BeGrid GetAutoGrid(GridOrientation orientation, params BeControl[] children) => new(orientation, children);

  /// <summary>
  /// The stub keeps only the plain text and drops the formatting that the IDE's rich text control
  /// shows.
  /// </summary>
  public static BeLabel GetBeRichText(this RichText text) => new(text.Text);

  public static BeLabel GetBeRichText(this RichText text, IconModel icon, bool wrap) => new(text.Text);

  public static BeIcon GetBeIcon(this IconModel icon) => new(icon);

  public static BeLabel GetRichText(string text) => new(text);

  public static BeLabel GetHeader(string text) => new(text);

  public static BeActionButton GetActionButton(string actionGroupId, string actionId, string id) => new(actionGroupId, actionId);

  public static BeToggleButton GetToggleButton(BeControl label, Lifetime lifetime, string tooltip, string id) => new(label, tooltip);

  public static BeIcon GetIcon(IconId icon, IIconHost iconHost) => new(icon);

  public static BeProgress GetIndefiniteProgress() => new();

  public static BeIcon GetBeIcon(IconId icon, IconHostBase iconHost) => new(icon);

  /// <summary>A label that shows the property's current text.</summary>
  public static BeLiveLabel GetBeRichText(this JetBrains.DataFlow.IProperty<RichText> text, Lifetime lifetime) => new(text);

  public static BeDialog InDialog(this BeControl content, string title, string id) => new(content, title, id);

  public static BeDialog WithCustomButton(this BeDialog dialog, string text, Lifetime lifetime, System.Action? onClick = null)
  {
    dialog.Buttons.Add((text, onClick));
    return dialog;
  }

  public static BeTextBox GetBeTextBox(this JetBrains.DataFlow.IProperty<string> text, Lifetime lifetime) => new(text);

  /// <summary>How the box validates and passes invalid text on is not modelled.</summary>
  public static BeTextBox GetBeTextBox(this JetBrains.DataFlow.IProperty<string> text, Lifetime lifetime, bool immediate, ValidationStyle validationStyle,
    BeInvalidValuePropagation invalidValuePropagation) => new(text);

  public static BeLabel BeLabel(string text, bool isPlainText) => new(text);

  /// <summary>
  /// The stub drops the description, which the IDE attaches to the control.
  /// </summary>
  public static T WithDescription<T>(this T control, string description, Lifetime lifetime) where T : BeControl => control;

  public static BeGrid InAutoGrid(this BeControl control, GridOrientation orientation) => new(orientation, new List<BeControl> { control });

  public sealed class BeLink : BeLabel
  {
    public BeLink(string text, System.Action onClick) : base(text) => OnClick = onClick;

    public System.Action OnClick { get; }
  }
}
