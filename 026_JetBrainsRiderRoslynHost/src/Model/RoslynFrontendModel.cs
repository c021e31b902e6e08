using System.Collections.Generic;
using JetBrains.Core;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;

namespace JetBrains.Rider.Model
{
  /// <summary>
  /// Between the backend and the IDE frontend for the Roslyn worker: its state, the syntax tree viewer and the
  /// requests the frontend makes.
  /// </summary>
  [RdExt]
  public class RoslynFrontendModel : RdExtReflectionBindableBase
  {
    public RdProperty<int?> CurrentRoslynProcessPid { get; }

    public RdProperty<bool> RoslynReady { get; }

    public RdProperty<bool> RoslynEnabled { get; }

    public RdProperty<bool> RoslynEnabledInSettings { get; }

    public RdSignal<bool> ToggleRoslynEnabledInSettings { get; }

    public RdProperty<bool> IsRoslynCompletionPreferredSettings { get; }

    public RdSignal<bool> PreferRoslynCompletionSettings { get; }

    public RdProperty<RoslynStatusIcon> StatusBarIcon { get; }

    public RdProperty<RoslynWorkerSyncStatus> SyncStatus { get; }

    public RdList<RoslynEventInfo> LastEvents { get; }

    public RdSignal<Unit> RestartRoslynWorker { get; }

    public RdSignal<RdSetDiagnosticSeverityParameters> SetDiagnosticSeverity { get; }

    public RdCall<Unit, string> DumpProjectModel { get; }

    public RdCall<List<string>, string> DumpDocuments { get; }

    /// <summary>Set by the frontend when its syntax tree viewer opens.</summary>
    public RdProperty<RoslynSyntaxTreeFrontendModel> RoslynSyntaxTree { get; }

    /// <summary>Set by the frontend while it runs a hot reload session.</summary>
    public RdProperty<BackendHotReloadManagerModel?> HotReloadBackendSession { get; }
  }
}
