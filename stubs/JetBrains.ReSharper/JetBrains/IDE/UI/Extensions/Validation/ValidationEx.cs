// Stands in for the IDE's validation rules of UI model controls.
using System;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.IDE.UI.Extensions.Validation;

public static class ValidationEx
{
  public static TControl WithValidationRule<TControl, TValue>(this TControl control, Lifetime lifetime, Func<TValue, bool> isValid, string error)
    where TControl : BeControl => control;

  public static BeTextBox WithValidationRule(this BeTextBox control, Lifetime lifetime, Func<string, bool> isValid, string error, ValidationStates state) => control;
}
