using System;
using System.Threading.Tasks;
using JetBrains.Lifetimes;
using JetBrains.Roslyn.Host.Facade;
using JetBrains.Roslyn.Host.Models;

namespace JetBrains.Rider.Roslyn.Host.Util
{
  public static class RoslynFacadeEx
  {
    /// <summary>Hands an argument through to the function run with the worker's model; default while the worker isn't ready.</summary>
    public static Task<T?> ScopeModelAsync<TArg, T>(this IRoslynFacade facade, Lifetime lifetime, TArg argument,
      Func<Lifetime, RoslynWorkerModel, TArg, Task<T>> function) =>
      facade.ScopeModelAsync(lifetime, (lt, model) => function(lt, model, argument));
  }
}
