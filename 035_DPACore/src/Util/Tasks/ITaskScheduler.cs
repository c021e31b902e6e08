/*
 * Schedules tasks that receive a CancellationToken, either under a given AsyncLifetime or under
 * the global lifetime, as void actions or as value-returning functions. The task name is optional
 * only in the lifetime-bound overloads. SchedulerManager exposes the manager that creates
 * schedulers.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Application.Parts;
using JetBrains.Common.Util.Tasks;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;

namespace DPA.Core.Util.Tasks
{
  public interface ITaskScheduler
  {
    Task Schedule(AsyncLifetime taskLifetime, Action<CancellationToken> task, string taskName = null);

    Task<T> Schedule<T>(AsyncLifetime taskLifetime, Func<CancellationToken, T> task, string taskName = null);

    Task ScheduleWithGlobalLifetime(Action<CancellationToken> task, string taskName);
    Task<T> ScheduleWithGlobalLifetime<T>(Func<CancellationToken, T> task, string taskName);

    ITaskSchedulerManager SchedulerManager { get; }
  }
}
