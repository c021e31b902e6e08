// Stands in for the IDE's collector of the events its Roslyn worker reports.
using JetBrains.Application.Parts;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Roslyn.Common.Models;
using JetBrains.Roslyn.Host.ExternalProcess;

namespace JetBrains.Roslyn.Host.Integration.Monitor;

[SolutionComponent(Instantiation.DemandAnyThreadSafe)]
public class RoslynEventCollector
{
  public RoslynEventCollector(Lifetime lifetime, RoslynExternalProcessManager processManager)
  {
    processManager.Model.View(lifetime, (modelLifetime, model) =>
      model?.Proto.Scheduler.Queue(() => model.Events.Advise(modelLifetime, e => Collected.Fire((e.Event, e.Details)))));
  }

  public ISignal<(RoslynEvent, string)> Collected { get; } = new Signal<(RoslynEvent, string)>();
}
