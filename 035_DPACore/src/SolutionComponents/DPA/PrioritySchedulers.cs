/*
 * Creates three separately named task schedulers from the manager. All of them are bound to one
 * child of the component's lifetime, so they are torn down together when that lifetime ends.
 */
#nullable enable
using System;
using DPA.Core.Util.Tasks;
using JetBrains.Annotations;
using JetBrains.Application.Parts;
using JetBrains.Common.Util.Tasks;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;

namespace DPA.Core.SolutionComponents.DPA
{
  [SolutionComponent(Instantiation.DemandAnyThreadSafe), UsedImplicitly]
  public class PrioritySchedulers
  {
    public readonly ITaskScheduler Low;
    public readonly ITaskScheduler High;
    public readonly ITaskScheduler Urgent;

    public PrioritySchedulers(ITaskSchedulerManager manager, Lifetime lifetime)
    {
      // A named child lifetime; terminating the parent lifetime also terminates it and the
      // schedulers created on it.
      var def = Lifetime.Define(lifetime, "PrioritySchedulers");
      Low = AddSchedulerWithHighestPriority(def.Lifetime, manager, "Low");
      High = AddSchedulerWithHighestPriority(def.Lifetime, manager, "High");
      Urgent = AddSchedulerWithHighestPriority(def.Lifetime, manager, "Urgent");
    }

    /// <summary>
    /// Passes the lifetime, the optional brackets factory and the moniker to the manager; each call
    /// yields its own scheduler.
    /// </summary>
    private static ITaskScheduler AddSchedulerWithHighestPriority(Lifetime lifetime, ITaskSchedulerManager manager, string moniker, [CanBeNull] Func<IDisposable>? taskBracketsFactory = null)
    {
      return manager.CreateTaskScheduler(lifetime, taskBracketsFactory, moniker);
    }
  }
}
