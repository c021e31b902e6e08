/*
 * Keeps at most one EtwCollectorHost and exposes it through Host and IsHostRunning. Each host is
 * built on its own lifetime from SequentialLifetimes, and TerminateCurrent ends that lifetime
 * along with everything bound to it. UpdateIsRunning compares the system's report of a running
 * elevation host with the held host, then creates or drops the host to match. After a drop,
 * ScheduleStatusUpdates queues rechecks at 10, 30, 60 and 300 seconds, each posted to the
 * sequential scheduler. A host that reports itself unavailable is dropped and the same rechecks
 * are scheduled.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Core;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Threading;
using JetBrains.Util;
using JetBrains.Util.Concurrency.Threading;
using JetBrains.Util.Logging;
using DPA.Core.Util;
using JetBrains.Etw;

namespace DPA.Core.DataCollector.Etw;

public class EtwHostController : IEtwHostController, IHostController
{
  private static readonly ILogger ourLogger = Logger.GetLogger<EtwHostController>();

  private readonly Lifetime myLifetime;
  [NotNull]
  private readonly IEtwHostStatus myEtwHostStatus;
  private readonly IShellLocks myShellLocks;
  [NotNull]
  private readonly SequentialScheduler myScheduler;
  [NotNull]
  private readonly ILogsCollector myLogsCollector;
  [NotNull]
  public ViewableProperty<IEtwCollectorHost> myHost = new(null);
  [NotNull]
  private readonly SequentialLifetimes myHostLifetimes;

  public IReadonlyProperty<IEtwCollectorHost> Host => myHost;
  public IReadonlyProperty<bool> IsHostRunning { get; }

  public EtwHostController(
    [NotNull] IEtwHostStatus etwHostStatus,
    [NotNull] IShellLocks shellLocks,
    [NotNull] SequentialScheduler scheduler,
    [NotNull] ILogsCollector logsCollector,
    Lifetime lifetime)
  {
    myEtwHostStatus = etwHostStatus ?? throw new ArgumentNullException(nameof(etwHostStatus));
    myShellLocks = shellLocks ?? throw new ArgumentNullException(nameof(shellLocks));
    myScheduler = scheduler ?? throw new ArgumentNullException(nameof(scheduler));
    myLogsCollector = logsCollector ?? throw new ArgumentNullException(nameof(logsCollector));
    myLifetime = lifetime;

    myHostLifetimes = new SequentialLifetimes(myLifetime);
    // True exactly when a host object is held, not when the system-wide host is running.
    IsHostRunning = myHost.Select(lifetime, host => host != null);

    // On controller shutdown the current host and its lifetime are released.
    myLifetime.OnTermination(TerminateCurrentHost);
    // Initial sync: if an elevation host is already running, a host object is created right away.
    UpdateIsRunning();
  }

  [CanBeNull]
  private IEtwCollectorHost TryRunEtwCollectorHost(Lifetime hostLifetime)
  {
    try
    {
      ourLogger.Verbose("Running etw host");
      var host = new EtwCollectorHost(hostLifetime, logDir: CollectorControllerUtil.GetLogDirectory(), logsCollector: myLogsCollector);
      ourLogger.Verbose("Etw host started");

      return host;
    }
    catch (ProcessElevatorApi.CancelledByUserException e)
    {
      ourLogger.LogException(LoggingLevel.TRACE, e, message: "CancelledByUser");
    }
    catch (Exception e)
    {
      ourLogger.LogException(e);
    }

    return null;
  }

  public void RunEtwHost()
  {
    ourLogger.Verbose("RunEtwHost");
    CreateHost();
  }

  private bool CheckIsRunning() => myEtwHostStatus.EtwHostIsRunning;

  private void CreateHost()
  {
    ourLogger.Verbose("Etw host creation task");
    // Keeps a second host from being created while one is held.
    if (myHost.Value != null)
    {
      ourLogger.Verbose("Etw host is already created");
      return;
    }

    // A fresh lifetime for each attempt; on failure it is terminated at once so no half-started
    // session lingers.
    var hostLifetime = myHostLifetimes.Next().With(lt => lt.Id = "EtwHost");
    var host = TryRunEtwCollectorHost(hostLifetime);
    ourLogger.Verbose($"Etw host creation result: {host != null}");
    if (host == null)
    {
      myHostLifetimes.TerminateCurrent();
      return;
    }

    myHost.Value = host;
    // Bound to hostLifetime, so this subscription ends with this host; losing availability drops
    // the host and starts the rechecks.
    host.IsAvailable.Change.Advise_HasNew(hostLifetime, args =>
    {
      if (!args.New)
      {
        TerminateCurrentHost();
        ScheduleStatusUpdates();
      }
    });
  }

  /// <summary>
  /// Runs on the sequential scheduler so it is ordered with the queued UpdateIsRunning checks.
  /// </summary>
  public System.Threading.Tasks.Task DetachAsync() => System.Threading.Tasks.Task.Factory.StartNew(() =>
  {
    TerminateCurrentHost();
    ScheduleStatusUpdates();
  }, default, System.Threading.Tasks.TaskCreationOptions.None, myScheduler);

  private void TerminateCurrentHost()
  {
    ourLogger.Verbose("Reset Etw host");
    // Cleared before the lifetime ends, so IsHostRunning turns false before the host's own
    // termination handlers run.
    myHost.Value = null;

    ourLogger.Verbose("Start Etw host lifetime termination");
    myHostLifetimes.TerminateCurrent();
    ourLogger.Verbose("Etw host lifetime terminated");
  }

  public void UpdateIsRunning()
  {
    var isRunning = CheckIsRunning();
    ourLogger.Verbose($"{nameof(UpdateIsRunning)}: {isRunning}");

    var hostIsRunning = myHost.Maybe.ValueOrDefault != null;
    // When both sides agree nothing happens; system running with no host held creates one; a host
    // held while the system reports not running is dropped and rechecks are scheduled.
    switch (isRunning)
    {
      case true when hostIsRunning:
          ourLogger.Verbose("Etw host is already created");
          return;
      case false when !hostIsRunning:
          ourLogger.Verbose("Etw host is still not running");
          return;
      case true when !hostIsRunning:
          CreateHost();
          return;
      case false when hostIsRunning:
          TerminateCurrentHost();
          ScheduleStatusUpdates();
          break;
    }
  }

  public void ScheduleStatusUpdates()
  {
    UpdateAfter(TimeSpan.FromSeconds(10));
    UpdateAfter(TimeSpan.FromSeconds(30));
    UpdateAfter(TimeSpan.FromSeconds(60));
    UpdateAfter(TimeSpan.FromSeconds(300));
  }

  private void UpdateAfter(TimeSpan fromSeconds)
  {
    // The action name includes the delay, such as CheckIfETWServiceIsRunning30sec, giving each
    // delay its own name; when it fires it only queues UpdateIsRunning on the scheduler.
    myShellLocks.TimedActions.Queue(myLifetime, "CheckIfETWServiceIsRunning" + (int)fromSeconds.TotalSeconds + "sec", () =>
    {
      myScheduler.Queue(UpdateIsRunning);
    }, fromSeconds);
  }
}
