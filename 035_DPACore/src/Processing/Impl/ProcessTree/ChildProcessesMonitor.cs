/*
 * Maintains a process tree from a process data provider's start and stop signals, and lets callers
 * subscribe to the descendants of a root process. Each Subscriber keeps the set of process ids it
 * watches. A start event whose parent is in that set is offered to the caller's callback, and an
 * accepted process joins the set until its own lifetime or the subscription lifetime ends. When
 * the set becomes empty, the subscriber marks itself idle and calls its finished callback. If a
 * root is requested before its start event has arrived, a stub is created and an "ahead mark" is
 * timed. A one-second check on the sequential scheduler then either clears the mark, when the OS
 * reports the pid, or treats the process as exited once the mark is ten seconds old.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Threading;
using JetBrains.Util;
using JetBrains.Util.Concurrency.Threading;
using JetBrains.Util.Logging;
using JetBrains.Util.Special;

namespace DPA.Core.Processing.Impl.ProcessTree
{
  public class ChildProcessesMonitor : IChildProcessesMonitor
  {
    /// <summary>
    /// Per-subscription state. The constructor registers the root first and then walks the children
    /// the tree already knows, so processes started before the subscription are offered to the
    /// callback as well.
    /// </summary>
    private class Subscriber
    {
      private readonly Lifetime mySessionLifetime;
      private readonly Func<MonitoringProcessInfo, bool> myOnChildProcess;
      private readonly Action myOnSubscriptionFinished;
      /// <summary>
      /// Ids currently watched. An id is added by the opening action of the bracket in
      /// MonitorProcess and removed by its closing action. When the set drops to zero, the
      /// subscription is finished.
      /// </summary>
      private readonly HashSet<int> myProcessesToMonitor = new HashSet<int>();

      public Subscriber(Lifetime sessionLifetime, MonitoringProcessInfo rootProcess, Func<MonitoringProcessInfo, bool> onChildProcess, Action onSubscriptionFinished, ProcessTree processTree)
      {
        ourLogger.Trace("Create subscriber {0} for process {1}", GetHashCode(), rootProcess.ProcessId);
        
        mySessionLifetime = sessionLifetime;
        myOnChildProcess = onChildProcess;
        myOnSubscriptionFinished = onSubscriptionFinished;
        MonitorProcess(rootProcess);
        // AddChildProcess returns whether the callback accepted the child, and that result is
        // handed back to the tree walk.
        processTree.WalkChildren(rootProcess.ProcessId, AddChildProcess);
      }

      private void MonitorProcess(MonitoringProcessInfo process)
      {
        // The bracket runs on the intersection of the process and session lifetimes, so the id
        // leaves the set when either one ends. If the intersection is already terminated, neither
        // action runs and the id is never added.
        process.Lifetime.Intersect(mySessionLifetime).TryBracket(() =>
          {
            ourLogger.Trace($"Process {process.ProcessId} is alive, add to monitoring");
            myProcessesToMonitor.Add(process.ProcessId);
          },
          () => RemoveProcess(process)
        );
      }

      public void OnProcessStart(MonitoringProcessInfo process, int parentProcessId)
      {
        ourLogger.Trace("subscriber {0}: Child process started {1} parent {2}", GetHashCode(), process.ProcessId, parentProcessId);
        
        // Only direct children of watched processes are considered. A grandchild is reached
        // because its parent was added to the set when it was accepted.
        if (!myProcessesToMonitor.Contains(parentProcessId))
        {
          ourLogger.Trace($"no parent process {parentProcessId} monitoring");
          return;
        }

        AddChildProcess(process);
      }
      
      private bool AddChildProcess(MonitoringProcessInfo process)
      {
        ourLogger.Verbose("subscriber {0}: child process {1}", GetHashCode(), process.ProcessId);
        // The caller's callback decides. A rejected process is not watched, so its own children
        // are ignored later.
        if (myOnChildProcess(process))
        {
          MonitorProcess(process);
          return true;
        }
        return false;
      }

      private void RemoveProcess(MonitoringProcessInfo process)
      {
        ourLogger.Trace("subscriber {0}: process {1} has exited, remove from monitoring", GetHashCode(), process.ProcessId);
        myProcessesToMonitor.Remove(process.ProcessId);
        // Example: root 100 has an accepted child 200. When 100 exits the count drops to 1. When
        // 200 exits it drops to 0, the subscriber becomes idle and the finished callback runs
        // once.
        if (myProcessesToMonitor.Count == 0)
        {
          ourLogger.Trace("subscriber {0}: nothing to monitor", GetHashCode());
          IsIdle = true;
          myOnSubscriptionFinished();
        }
      }

      /// <summary>
      /// Read by OnProcessExited, which prunes idle subscribers from the monitor's set.
      /// </summary>
      public bool IsIdle { get; private set; }
    }

    [NotNull] private readonly IProcessesDataProvider myProcessesDataProvider;
    private static readonly ILogger ourLogger = Logger.GetLogger<ChildProcessesMonitor>();
    private readonly SequentialScheduler myScheduler;
    private readonly HashSet<Subscriber> mySubscribers = new HashSet<Subscriber>();
    private readonly ProcessTree myProcessTree = new ProcessTree();
    private readonly Lifetime myLifetime;
    
    /// <summary>
    /// Tracks ahead created processes time
    /// </summary>
    private readonly Dictionary<int, DateTime> myAheadCreatedMarks = new Dictionary<int, DateTime>();
    
    /// <summary>
    /// Checks ahead created marks procedure lifetime.
    /// </summary>
    private readonly SequentialLifetimes myAheadMarksProcessingLifetimes;
    
    /// <summary>
    /// Interval to check ahead processes
    /// </summary>
    private static readonly TimeSpan ourAheadMarkCheckInterval = TimeSpan.FromMilliseconds(1000d);

    /// <summary>
    /// Age after which an ahead mark is checked against the OS. Checks run once per
    /// ourAheadMarkCheckInterval.
    /// </summary>
    private static readonly TimeSpan ourAheadKillInterval = TimeSpan.FromMilliseconds(10000d);

    public IReadonlyProperty<bool> IsReady { get; }

    public ChildProcessesMonitor(
      [NotNull] IProcessesDataProvider processesDataProvider,
      [NotNull] SequentialScheduler taskScheduler,
      Lifetime lifetime)
    {
      myProcessesDataProvider = processesDataProvider;
      myScheduler = taskScheduler ?? throw new ArgumentNullException(nameof(taskScheduler));
      myLifetime = lifetime;
      IsReady = processesDataProvider.IsReady;

      processesDataProvider.OnProcessStart.Advise(lifetime, start =>
        {
          // Converts the provider's start payload into the ProcessStartInfo that the tree and
          // subscribers consume.
          var processStartInfo = new ProcessStartInfo(start.ProcessId, start.CreationTime, start.ParentProcessId, start.ImageName, start.UnderProfiling, start.AgentEnable, start.DpaMode);
          OnProcessStart(processStartInfo);
        }
      );

      processesDataProvider.OnProcessStop.Advise(lifetime, stop =>
        {
          OnProcessExited(stop.ProcessId);
        }
      );
      
      processesDataProvider.IsReady.Change.Advise(lifetime, isReady =>
      {
        // When the provider stops being ready, every id the tree knows is passed to
        // OnProcessExited, as if a stop had arrived for each.
        if (!isReady)
        {
          ourLogger.Verbose("processesDataProvider is not ready. Emulate stop all known processes");
          foreach (var processId in myProcessTree.GetAllProcessId)
            OnProcessExited(processId);
        }
      });

      // Each Next() on this terminates the previous check loop, so at most one loop runs at a
      // time.
      myAheadMarksProcessingLifetimes = new SequentialLifetimes(lifetime);
    }

    private async Task CheckAheadMarksAsync(CancellationToken cancellationToken)
    {
      // Waits one interval and then runs the check on the sequential scheduler under the monitor
      // lifetime. The token is checked again inside because cancellation can arrive between the
      // delay and the scheduled run.
      while (!cancellationToken.IsCancellationRequested)
      {
        await Task.Delay(ourAheadMarkCheckInterval, cancellationToken);
        await myLifetime.Start(myScheduler, () =>
        {
          if (!cancellationToken.IsCancellationRequested)
            CheckAheadMarks();
        });
      }
    }

    private void CheckAheadMarks()
    {
      // Example: a mark set at t=0 qualifies for the first check that runs after t=10s. Only the
      // first qualifying mark is handled per pass, so several stale marks drain at one per second.
      var killTimestamp = DateTime.UtcNow - ourAheadKillInterval;
      var firstAheadMark = myAheadCreatedMarks.FirstOrNull(mark => mark.Value < killTimestamp);
      if (firstAheadMark.HasValue)
      {
        var processId = firstAheadMark.Value.Key;
        try
        {
          // GetProcessById throws when no process with that id is running. On success the mark is
          // dropped and the stub stays. On failure the stub is reported as exited, which also
          // removes the mark through TryRemoveAheadMark.
          Process.GetProcessById(processId);
          ourLogger.Verbose($"Process for ahead mark is running, remove ahed mark. pid:{processId}");
          RemoveAheadCreatedMark(processId);
        }
        catch (Exception e)
        {
          ourLogger.Warn($"No process created for ahead mark. pid:{processId} msg: {e.Message}");
          OnProcessExited(processId);
        }
      }
    }

    private void AddAheadCreatedMark(int processId)
    {
      // The first mark starts a new check loop.
      if (myAheadCreatedMarks.Count == 0)
      {
        var checkLifetime = myAheadMarksProcessingLifetimes.Next().With(lt => lt.Id = "CheckAheadMarksAsync");
        CheckAheadMarksAsync(checkLifetime.ToCancellationToken()).NoAwait();
      }
      
      // Dictionary.Add throws if this pid already has a mark.
      myAheadCreatedMarks.Add(processId, DateTime.UtcNow);
    }

    private void RemoveAheadCreatedMark(int processId)
    {
      myAheadCreatedMarks.Remove(processId);
      // Removing the last mark stops the check loop.
      if (myAheadCreatedMarks.Count == 0)
        myAheadMarksProcessingLifetimes.TerminateCurrent();
    }
    
    /// <summary>
    /// Returns the tree's entry for the pid, or a new stub if the pid has not been seen.
    /// Terminating the given lifetime removes the subscriber from the set, and through the
    /// intersected brackets it also empties the watched ids, which can trigger
    /// onSubscriptionFinished.
    /// </summary>
    public MonitoringProcessInfo StartChildProcessesMonitoring(int processId, Lifetime lifetime, Func<MonitoringProcessInfo, bool> onChildProcess, Action onSubscriptionFinished)
    {
      ourLogger.Verbose("StartChildProcessesMonitoring processId:{0}", processId);
      var rootProcess = myProcessTree.GetProcess(processId);
      if (rootProcess == null)
      {
        ourLogger.Trace("No process found, create ahead");
        rootProcess = myProcessTree.CreateProcessStub(processId);
        AddAheadCreatedMark(processId);
      }
      
      var subscriber = new Subscriber(lifetime, rootProcess, onChildProcess, onSubscriptionFinished, myProcessTree);
      mySubscribers.Add(subscriber);
      lifetime.OnTermination(() => StopMonitoring(subscriber));
      
      return rootProcess;
    }

    public void RequestProcessing(Lifetime lifetime)
    {
      myProcessesDataProvider.RequestProcessing(lifetime);
    }

    private void StopMonitoring(Subscriber subscriber)
    {
      ourLogger.Trace("Remove subscriber {0}", subscriber.GetHashCode());
      mySubscribers.Remove(subscriber);
    }

    private void OnProcessStart(ProcessStartInfo processStartInfo)
    {
      ourLogger.Verbose("OnProcessStart processId:{0}, imageName {1}, parentProcessId {2}, creationTime {3}, underProfiling {4}, dpaMode {5}", processStartInfo.ProcessId, processStartInfo.ImageName, processStartInfo.ParentProcessId, processStartInfo.CreationTime, processStartInfo.IsUnderProfiling, processStartInfo.DpaMode);
      
      // A start event for the stubbed pid itself, or for a child whose parent is that pid, shows
      // the process exists, so its mark is cleared.
      TryRemoveAheadMark(processStartInfo.ProcessId);
      TryRemoveAheadMark(processStartInfo.ParentProcessId);
      
      var process = myProcessTree.OnProcessStart(processStartInfo);
      // The loop iterates over a snapshot, because a subscriber callback can end a lifetime whose
      // termination removes a subscriber from this set.
      foreach (var subscriber in mySubscribers.ToList())
      {
        subscriber.OnProcessStart(process, processStartInfo.ParentProcessId);
      }
    }

    private void TryRemoveAheadMark(int processId)
    {
      if (!myAheadCreatedMarks.ContainsKey(processId))
        return;

      ourLogger.Trace($"Ahead created process found pid:{processId}");
      RemoveAheadCreatedMark(processId);
    }

    private void OnProcessExited(int processId)
    {
      ourLogger.Verbose("OnProcessStop processId:{0}", processId);
      TryRemoveAheadMark(processId);
      myProcessTree.OnProcessStop(processId);
      // Subscribers whose watched sets emptied during this exit are pruned here.
      mySubscribers.RemoveWhere(subscriber => subscriber.IsIdle);
    }
  }
}
