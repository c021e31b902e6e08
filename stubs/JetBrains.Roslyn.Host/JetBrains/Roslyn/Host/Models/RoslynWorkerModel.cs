// Stands in for the protocol model between the IDE and its Roslyn worker process; the worker fills the sub-models and says when it is ready.
using JetBrains.Core;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;
using JetBrains.Roslyn.Host.Enums;

namespace JetBrains.Roslyn.Host.Models;

[RdExt]
public class RoslynWorkerModel : RdExtReflectionBindableBase
{
  public RdProperty<bool> Ready { get; }

  public RdProperty<RoslynSyncStatus> SyncStatus { get; }

  public RdSignal<RdRoslynEventBackend> Events { get; }

  public RdCall<Unit, RdMemoryConsumptionInfo> CollectMemoryConsumptionInfo { get; }

  public RdProperty<RdRoslynSyntaxTreeBackendModel> RoslynSyntaxTree { get; }

  public RdProperty<RdDumpModel> Dump { get; }

  public RdProperty<RdHotReloadManagerModel?> RoslynHotReloadManagerModel { get; }

  public RdSignal<RdSourceGeneratedFile> SourceGeneratedFiles { get; }
}
