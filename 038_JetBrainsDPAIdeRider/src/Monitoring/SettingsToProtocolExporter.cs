/*
 * Keeps the ToolwindowAutoOpen setting and the protocol property of the same name in sync in both
 * directions for the given lifetime. The setting is read in the solution's data context. Setting
 * changes flow into the protocol, and protocol changes are written back through the shell locks.
 */
using DPA.Monitoring.Resources;
using JetBrains.Annotations;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.DataFlow;
using JetBrains.DPA.Ide.Rider.Monitoring.Settings;
using JetBrains.DPA.Protocol.Core;
using JetBrains.IDE.UI.Extensions;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.DataContext;

namespace JetBrains.DPA.Ide.Rider.Monitoring
{
  [UsedImplicitly]
  public class SettingsToProtocolExporter
  {
    public SettingsToProtocolExporter(ISolution solution, ISettingsStore settingsStore, IShellLocks locks, DpaProtocolSolution dpaProtocolSolution, Lifetime lifetime)
    {
      var contextStore = settingsStore.BindToContextLive(lifetime, ContextRange.Custom(solution.ToDataContext(), solution.ToDataContext()));
      
      var toolwindowAutoOpenProperty = contextStore.GetValueProperty2(lifetime, MonitoringSettings.ToolwindowAutoOpenExpr, ApartmentForNotifications.Primary(locks));
      // FlowIntoRd pushes the current setting value and every later change into the protocol
      // property while the lifetime lasts.
      toolwindowAutoOpenProperty.FlowIntoRd(lifetime, dpaProtocolSolution.ToolwindowAutoOpen);

      dpaProtocolSolution.ToolwindowAutoOpen.Change.Advise(lifetime, value =>
      {
        // ExecuteOrQueue runs the settings write or queues it under the given name, so changes
        // coming from the protocol reach the setting through the shell locks rather than directly.
        locks.ExecuteOrQueue(nameof(MonitoringSettings.ToolwindowAutoOpenExpr),
          () => toolwindowAutoOpenProperty.SetValue(value));
      });
    }
  }
}
