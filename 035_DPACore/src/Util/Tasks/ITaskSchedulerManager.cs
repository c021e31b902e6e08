/*
 * Creates task schedulers bound to a lifetime and named by a moniker. The taskBracketsFactory
 * produces IDisposable values and may be null. The attribute requires internal instantiation of
 * derived components.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Application.Parts;
using JetBrains.Lifetimes;

namespace DPA.Core.Util.Tasks
{
  [DerivedComponentsInstantiationRequirement(InstantiationRequirement.NeedsInternal)]
  public interface ITaskSchedulerManager
  {
    /// <summary>
    ///   Creates new instance of task scheduler.
    /// </summary>
    ITaskScheduler CreateTaskScheduler(Lifetime lifetime, [CanBeNull] Func<IDisposable> taskBracketsFactory, string moniker);
  }
}
