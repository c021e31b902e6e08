// Stands in for the coverage engine's filter settings, kept in the settings store under the filtering key.
using JetBrains.Application;
using JetBrains.Application.Settings;
using JetBrains.dotCover.Model.Settings;

namespace JetBrains.dotCover.Model.Interface.Settings;

[ShellComponent]
public class FilteringSettings : IFilteringSettings
{
  private readonly IContextBoundSettingsStore myStore;

  public FilteringSettings(ISettingsStore settingsStore) => myStore = settingsStore.BindToContextTransient(ContextRange.ApplicationWide);

  public string GetExcludedAssembliesString() => myStore.GetValue(FilteringSettingsKey.ExcludedAssembliesStringExpression);

  public void SetExcludedAssembliesString(string value) => myStore.SetValue(FilteringSettingsKey.ExcludedAssembliesStringExpression, value);

  public string GetExcludedAttributesString() => myStore.GetValue(FilteringSettingsKey.ExcludedAttributesStringExpression);

  public void SetExcludedAttributesString(string value) => myStore.SetValue(FilteringSettingsKey.ExcludedAttributesStringExpression, value);
}
