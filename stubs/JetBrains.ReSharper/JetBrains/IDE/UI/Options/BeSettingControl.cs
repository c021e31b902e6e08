// Stands in for the IDE's control bound to one settings entry (check box, radio group or text box).
using System;
using System.Linq.Expressions;
using JetBrains.Application.Settings;
using JetBrains.Application.UI.Options.OptionsDialog.SimpleOptions.ViewModel;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.IDE.UI.Options;

public sealed class BeSettingControl<TValue> : BeControl
{
  private readonly IContextBoundSettingsStore myStore;
  private readonly Func<TValue> myGet;
  private readonly Action<TValue> mySet;

  public BeSettingControl(string text, IContextBoundSettingsStore store, LambdaExpression entry, RadioOptionPoint[]? points)
  {
    Text = text;
    myStore = store;
    Points = points;
    var keyType = entry.Parameters[0].Type;
    var get = typeof(IContextBoundSettingsStore).GetMethod(nameof(IContextBoundSettingsStore.GetValue))!.MakeGenericMethod(keyType, typeof(TValue));
    var set = typeof(IContextBoundSettingsStore).GetMethod(nameof(IContextBoundSettingsStore.SetValue))!.MakeGenericMethod(keyType, typeof(TValue));
    myGet = () => (TValue) get.Invoke(myStore, new object[] { entry })!;
    mySet = value => set.Invoke(myStore, new object?[] { entry, value, null });
    Property = new JetBrains.DataFlow.Property<TValue>(text, myGet());
  }

  /// <summary>
  /// The value the control shows, as the user last set it through Value.
  /// </summary>
  public JetBrains.DataFlow.IProperty<TValue> Property { get; }

  public string Text { get; }

  public RadioOptionPoint[]? Points { get; }

  /// <summary>
  /// What the frontend shows and the user changes: the stored value.
  /// </summary>
  public TValue Value
  {
    get => myGet();
    set
    {
      mySet(value);
      Property.Value = value;
    }
  }
}
