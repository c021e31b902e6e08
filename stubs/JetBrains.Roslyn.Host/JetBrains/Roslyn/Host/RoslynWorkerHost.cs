// Stands in for the IDE's host of its Roslyn worker: starts the worker when the solution opens and restarts it on request.
using JetBrains.Application.Parts;
using JetBrains.Roslyn.Host.ExternalProcess;
using JetBrains.ProjectModel;

namespace JetBrains.Roslyn.Host;

[SolutionComponent(Instantiation.DemandAnyThreadSafe)]
public class RoslynWorkerHost
{
  private readonly RoslynExternalProcessManager myProcessManager;

  public RoslynWorkerHost(RoslynExternalProcessManager processManager)
  {
    myProcessManager = processManager;
    processManager.Start();
  }

  public void RestartProcess() => myProcessManager.Start();
}
