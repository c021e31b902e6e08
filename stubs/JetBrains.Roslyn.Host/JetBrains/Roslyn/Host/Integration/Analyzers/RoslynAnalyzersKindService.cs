// Stands in for the worker library's choice of diagnostics per analysis run: up-to-date analyzer diagnostics while Roslyn support is on.
using JetBrains.ReSharper.Feature.Services.Daemon;
using JetBrains.Roslyn.Host.Integration.Settings;

namespace JetBrains.Roslyn.Host.Integration.Analyzers;

public class RoslynAnalyzersKindService
{
  private readonly RoslynEnabledInSettings myEnabledInSettings;

  public RoslynAnalyzersKindService(RoslynEnabledInSettings enabledInSettings) => myEnabledInSettings = enabledInSettings;

  public virtual AnalyzersKind? GetAnalyzersKind(DaemonProcessKind processKind) =>
    myEnabledInSettings.EnabledInSettings.Value ? AnalyzersKind.UpToDateDiagnostics : null;
}
