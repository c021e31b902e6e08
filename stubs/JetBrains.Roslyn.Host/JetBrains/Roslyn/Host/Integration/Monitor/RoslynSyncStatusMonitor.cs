// Stands in for the IDE's watch over how far its Roslyn worker has synced: what the running worker reports, Disabled when support is off.
using JetBrains.Application.Parts;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Roslyn.Host.Enums;
using JetBrains.Roslyn.Host.ExternalProcess;

namespace JetBrains.Roslyn.Host.Integration.Monitor;

[SolutionComponent(Instantiation.DemandAnyThreadSafe)]
public class RoslynSyncStatusMonitor
{
  private readonly RoslynEnabledMonitor myEnabledMonitor;
  private readonly IViewableProperty<RoslynSyncStatus> myWorkerStatus = new ViewableProperty<RoslynSyncStatus>(RoslynSyncStatus.Created);

  public RoslynSyncStatusMonitor(Lifetime lifetime, RoslynExternalProcessManager processManager, RoslynEnabledMonitor enabledMonitor)
  {
    myEnabledMonitor = enabledMonitor;
    processManager.Model.View(lifetime, (modelLifetime, model) =>
    {
      myWorkerStatus.Value = RoslynSyncStatus.Created;
      model?.Proto.Scheduler.Queue(() => model.SyncStatus.Advise(modelLifetime, status => myWorkerStatus.Value = status));
    });
    myWorkerStatus.Change.Advise(lifetime, _ => SyncStatusChanged.Fire(Unit.Instance));
    enabledMonitor.EnabledChanged.Advise(lifetime, _ => SyncStatusChanged.Fire(Unit.Instance));
  }

  public RoslynSyncStatus SyncStatus => myEnabledMonitor.Enabled ? myWorkerStatus.Value : RoslynSyncStatus.Disabled;

  public ISignal<Unit> SyncStatusChanged { get; } = new Signal<Unit>();
}
