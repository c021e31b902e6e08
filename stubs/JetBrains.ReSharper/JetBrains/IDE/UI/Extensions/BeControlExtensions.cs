// Stands in for the IDE's short forms of making UI model controls from texts and properties; layout (margins) is the frontend's and is not kept.
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.IDE.UI.Extensions;

public static class BeControlExtensions
{
  public static BeLabel GetBeLabel(this string text) => new(text);

  public static BeLiveLabel GetBeLabel(this IProperty<string> text, Lifetime lifetime) => new(text);

  public static BeCheckbox GetBeCheckBox(this IProperty<bool> property, Lifetime lifetime, string text) => new(property, text);

  public static BeSpinner GetBeSpinner(this IProperty<int> value, Lifetime lifetime, int min, int max) => new(value, min, max, 1);

  public static T WithMargin<T>(this T control, BeMargin margin) where T : BeControl => control;
}
