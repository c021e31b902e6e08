// Stands in for the IDE's factory of check boxes and toggles.
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.IDE.UI.Extensions;

public static class BeToggleControlsExtensions
{
  public static BeCheckbox GetBeCheckBox(IProperty<bool> property, Lifetime lifetime, string text, bool isEnabled) => new(property, text);
}
