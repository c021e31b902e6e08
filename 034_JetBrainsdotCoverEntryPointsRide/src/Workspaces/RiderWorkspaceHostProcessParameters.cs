/*
 * Makes workspace host logging depend on an application-wide diagnostics setting: the flag is
 * bound live to the settings store for the component's lifetime, so LogLevel returns the base
 * class level while the setting is on and null while it is off.
 */
using JetBrains.Application;
using JetBrains.Application.Settings;
using JetBrains.DataFlow;
using JetBrains.Diagnostics;
using JetBrains.dotCover.EntryPoints.Legacy.Workspaces.Model.External;
using JetBrains.dotCover.Model.Settings;
using JetBrains.dotCover.Shared.Logging;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Util.Logging;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.Workspaces
{
  [ShellComponent]
  internal class RiderWorkspaceHostProcessParameters : IdeWorkspaceHostProcessParameters
  {
    readonly IProperty<bool> myLoggingEnabled;

    public RiderWorkspaceHostProcessParameters(Lifetime lifetime, ILoggerProvider loggerProvider, ISettingsStore settingsStore) : base(lifetime, loggerProvider, settingsStore)
    {
      myLoggingEnabled = settingsStore
                         .BindToContextLive(lifetime, ContextRange.ApplicationWide)
                         .GetValueProperty<DiagnosticsSettingsKey, bool>(lifetime, DiagnosticsSettingsKey.EnableWorkspaceHostLoggingExpression);
    }

    /// <summary>
    /// The flag is read on each access, so toggling the setting affects every later read of
    /// LogLevel.
    /// </summary>
    public override LoggingLevel? LogLevel => myLoggingEnabled.Value ? base.LogLevel : null;
  }
}
