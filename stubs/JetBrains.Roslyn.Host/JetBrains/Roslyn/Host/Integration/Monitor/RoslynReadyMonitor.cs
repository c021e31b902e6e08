// Stands in for the IDE's watch over whether its Roslyn worker is ready: the running worker's own Ready flag.
using JetBrains.Application.Parts;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Roslyn.Host.ExternalProcess;

namespace JetBrains.Roslyn.Host.Integration.Monitor;

[SolutionComponent(Instantiation.DemandAnyThreadSafe)]
public class RoslynReadyMonitor
{
  private readonly IViewableProperty<bool> myReady = new ViewableProperty<bool>(false);

  public RoslynReadyMonitor(Lifetime lifetime, RoslynExternalProcessManager processManager)
  {
    processManager.Model.View(lifetime, (modelLifetime, model) =>
    {
      myReady.Value = false;
      model?.Proto.Scheduler.Queue(() => model.Ready.Advise(modelLifetime, ready => myReady.Value = ready));
    });
    myReady.Change.Advise(lifetime, _ => ReadyChanged.Fire(Unit.Instance));
  }

  public bool Ready => myReady.Value;

  public ISignal<Unit> ReadyChanged { get; } = new Signal<Unit>();
}
