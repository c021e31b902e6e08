// Stands in for the IDE's access to its Roslyn worker's model.
using System;
using System.Threading.Tasks;
using JetBrains.Lifetimes;
using JetBrains.Roslyn.Host.Models;

namespace JetBrains.Roslyn.Host.Facade;

public interface IRoslynFacade
{
  /// <summary>Runs the action with the worker's model on its protocol thread once the worker is ready; does nothing before, and says so by false.</summary>
  bool ScopeModel(Action<RoslynWorkerModel> action);

  /// <summary>Runs the action with the worker library's facade of the given kind.</summary>
  void ScopeFacade<T>(Action<T> action) where T : class;

  /// <summary>The function's result with the worker's model on its protocol thread, or default while the worker isn't ready.</summary>
  Task<T?> ScopeModelAsync<T>(Lifetime lifetime, Func<Lifetime, RoslynWorkerModel, Task<T>> function);
}
