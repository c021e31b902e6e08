// Stands in for the IDE's helpers that add controls to an options page and bind them to settings.
using System;
using System.Linq.Expressions;
using JetBrains.Application.Settings;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.DataFlow;
using JetBrains.IDE.UI.Options;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.IDE.UI.Extensions;

public static class OptionsPageEx
{
  public static void AddFakeDisabledCheckbox(this BeSimpleOptionsPage page, Lifetime lifetime, bool isChecked, params BeControl[] controls)
  {
    foreach (var control in controls)
    {
      control.Enabled.Value = false;
      page.AddControl(control);
    }
  }

  public static BeControl AddTextBox<TKey>(this BeSimpleOptionsPage page, Lifetime lifetime, string caption, Expression<Func<TKey, string>> entry) =>
    page.AddControl(new BeSettingControl<string>(caption, page.OptionsSettingsSmartContext, entry, null));

  /// <summary>
  /// Keeps the control enabled while the predicate holds for the entry's value.
  /// </summary>
  public static T BindEnable<T, TKey, TValue>(this T control, Lifetime lifetime, OptionsSettingsSmartContext context,
    Expression<Func<TKey, TValue>> entry, Func<TValue, bool> predicate) where T : BeControl
  {
    var live = context.SettingsStore.BindToContextLive(lifetime, ContextRange.ApplicationWide);
    live.GetValueProperty(lifetime, entry).Change.Advise(lifetime, args => control.Enabled.Value = predicate(args.New));
    return control;
  }

  public static T BindEnable<T, TKey>(this T control, Lifetime lifetime, OptionsSettingsSmartContext context, Expression<Func<TKey, bool>> entry)
    where T : BeControl => control.BindEnable(lifetime, context, entry, value => value);
}
