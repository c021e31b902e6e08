// Stands in for the IDE's access to its Roslyn worker's model, through the worker process manager.
using System;
using System.Threading.Tasks;
using JetBrains.Application.Parts;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Roslyn.Host.ExternalProcess;
using JetBrains.Roslyn.Host.Integration.SourceGenerators;
using JetBrains.Roslyn.Host.Models;

namespace JetBrains.Roslyn.Host.Facade;

[SolutionComponent(Instantiation.DemandAnyThreadSafe)]
public class RoslynFacade : IRoslynFacade
{
  private readonly RoslynExternalProcessManager myProcessManager;
  private readonly object[] myFacades;

  public RoslynFacade(RoslynExternalProcessManager processManager, RoslynGeneratedFilesFacade generatedFilesFacade)
  {
    myProcessManager = processManager;
    myFacades = new object[] { generatedFilesFacade };
  }

  public void ScopeFacade<T>(Action<T> action) where T : class
  {
    foreach (var facade in myFacades)
      if (facade is T t) action(t);
  }

  public bool ScopeModel(Action<RoslynWorkerModel> action)
  {
    var model = ReadyModel();
    if (model == null) return false;
    model.Proto.Scheduler.Queue(() => action(model));
    return true;
  }

  public Task<T?> ScopeModelAsync<T>(Lifetime lifetime, Func<Lifetime, RoslynWorkerModel, Task<T>> function)
  {
    var model = ReadyModel();
    if (model == null) return Task.FromResult<T?>(default);
    var result = new TaskCompletionSource<T?>(TaskCreationOptions.RunContinuationsAsynchronously);
    model.Proto.Scheduler.Queue(async () =>
    {
      try
      {
        result.TrySetResult(await function(lifetime, model));
      }
      catch (Exception e)
      {
        result.TrySetException(e);
      }
    });
    return result.Task;
  }

  private RoslynWorkerModel? ReadyModel()
  {
    var model = myProcessManager.Model.Value;
    return model != null && model.IsBound && model.Ready.HasValue && model.Ready.Value ? model : null;
  }
}
