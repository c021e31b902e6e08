// Stands in for the coverage engine's parameters of the workspace host process it starts.
using JetBrains.Application.Settings;
using JetBrains.Diagnostics;
using JetBrains.dotCover.Shared.Logging;
using JetBrains.Lifetimes;

namespace JetBrains.dotCover.EntryPoints.Legacy.Workspaces.Model.External;

public class IdeWorkspaceHostProcessParameters
{
  private readonly ILoggerProvider myLoggerProvider;

  public IdeWorkspaceHostProcessParameters(Lifetime lifetime, ILoggerProvider loggerProvider, ISettingsStore settingsStore) => myLoggerProvider = loggerProvider;

  /// <summary>
  /// Null: the host process does not log.
  /// </summary>
  public virtual LoggingLevel? LogLevel => myLoggerProvider.LoggingLevel;
}
