/*
 * Exposes the application-wide monitoring start mode setting to the rest of the program as two
 * reactive properties: the mode itself and a flag saying whether monitoring is enabled at all. A
 * live settings binding produces a property, and both viewable properties follow it. SetStartMode
 * writes to the setting, and the change then flows back out through the same two properties.
 */
using DPA.Core.Settings;
using JetBrains.Annotations;
using JetBrains.Application.Parts;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.DPA.Ide.Rider.Monitoring.Settings;
using JetBrains.IDE.UI.Extensions;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;

namespace JetBrains.DPA.Ide.Rider.SolutionComponents
{
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  public class IsIdeMonitoringEnabledComponent
  {
    private readonly IProperty<MonitoringStartMode> myStartModeProperty;
    private readonly ViewableProperty<bool> myIsEnabled = new ViewableProperty<bool>();
    private readonly ViewableProperty<MonitoringStartMode> myStartMode = new ViewableProperty<MonitoringStartMode>();

    public IsIdeMonitoringEnabledComponent(Lifetime lifetime,
      [NotNull] ISettingsStore settingsStore, [NotNull] IShellLocks locks)
    {
      // ApplicationWide context means one value is shared by every solution rather than stored per
      // solution.
      var boundSettings = settingsStore.BindToContextLive(lifetime, ContextRange.ApplicationWide);

      myStartModeProperty = boundSettings.GetValueProperty2(lifetime, MonitoringSettings.StartModeExpr,
        ApartmentForNotifications.Primary(locks));
      // The flag is true for every mode except Disabled. For example, changing the mode to
      // Disabled turns IsEnabled false.
      myStartModeProperty.FlowIntoRd(lifetime, myIsEnabled, mode => mode != MonitoringStartMode.Disabled);
      myStartModeProperty.FlowIntoRd(lifetime, myStartMode);
    }

    public IReadonlyProperty<bool> IsEnabled => myIsEnabled;
    public IReadonlyProperty<MonitoringStartMode> StartMode => myStartMode;

    public void SetStartMode(MonitoringStartMode startMode)
    {
      myStartModeProperty.SetValue(startMode);
    }
  }
}
