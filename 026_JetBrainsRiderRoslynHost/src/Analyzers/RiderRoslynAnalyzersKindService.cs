/*
 * Chooses which analyzer diagnostics a daemon pass requests. While hot reload is active for a
 * visible document it switches to Edit and Continue diagnostics; otherwise it defers to the base
 * service.
 */
using JetBrains.Application.Parts;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.Daemon;
using JetBrains.Roslyn.Host.Integration.Analyzers;
using JetBrains.Roslyn.Host.Integration.Monitor;
using JetBrains.Roslyn.Host.Integration.Settings;
using JetBrains.Roslyn.Host.Models;

namespace JetBrains.Rider.Roslyn.Host.Analyzers
{
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  public class RiderRoslynAnalyzersKindService : RoslynAnalyzersKindService
  {
    private readonly RoslynHotReloadStatus myHotReloadStatus;
    private readonly RoslynEnabledInSettings myEnabledInSettings;

    public RiderRoslynAnalyzersKindService(RoslynEnabledInSettings enabledInSettings, RoslynHotReloadStatus hotReloadStatus) : base(enabledInSettings)
    {
      myHotReloadStatus = hotReloadStatus;
      myEnabledInSettings = enabledInSettings;
    }

    public override AnalyzersKind? GetAnalyzersKind(DaemonProcessKind processKind)
    {
      // Hot reload only matters for the visible-document pass, so a background pass with hot
      // reload active still gets the base result.
      var hasHotReload = processKind == DaemonProcessKind.VISIBLE_DOCUMENT && myHotReloadStatus.HotReloadIsActive.Value;
      var useCachedAnalysis = myEnabledInSettings.EnabledInSettings.Value;
      // When the settings flag is set, EncAndUpToDateDiagnostics is returned instead of plain Enc.
      return hasHotReload
        ? useCachedAnalysis ? AnalyzersKind.EncAndUpToDateDiagnostics : AnalyzersKind.Enc
        : base.GetAnalyzersKind(processKind);
    }
  }
}
