/*
 * Serialises asynchronous jobs: each Run chains the new function after the previous job's task on
 * the guarded main-thread scheduler, so jobs never overlap. Failures are logged rather than
 * rethrown.
 */
using System;
using System.Threading.Tasks;
using JetBrains.Application.Threading;
using JetBrains.DataFlow;
using JetBrains.dotCover.Shared.Logging;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.Highlighting
{
  internal class TaskRunnerAsync : DotCoverRiderMarkupModelContributor.ITaskRunner
  {
    private readonly ILogger myLogger;
    private readonly IShellLocks myShellLocks;
    private Task myTask;

    public TaskRunnerAsync(ILogger logger, IShellLocks shellLocks)
    {
      myLogger = logger;
      myShellLocks = shellLocks;
      myTask = Task.CompletedTask;
    }

    public void Run(Lifetime lifetime, Func<Task> func)
    {
      // With no continuation options, the next job runs whatever the previous outcome was. Unwrap
      // makes later jobs wait for the returned task itself, not only for func to return.
      myTask = myTask.
        ContinueWith(_ => func(), lifetime, TaskContinuationOptions.None, myShellLocks.Tasks.GuardedMainThreadScheduler).
        Unwrap();

      // Logs only faulted jobs; runs that complete or are cancelled are not reported.
      myTask.
        ContinueWith(
          t => myLogger.LogAggregatedException(t.Exception),
          TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.ExecuteSynchronously);
    }
  }
}
