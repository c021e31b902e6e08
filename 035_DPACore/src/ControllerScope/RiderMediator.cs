/*
 * Coordinates data-collection sessions for profiled processes by wiring process-listener and
 * control events to IDataSession instances, lifetimes and collector controllers. Local sessions
 * wait for a pid, then create a CLR session through an IAsyncCollectorController. External
 * sessions only start the data session and return a handle to its streaming storage, optionally
 * with a detacher name. Dependent sessions attach to an already registered SessionInfo and take
 * their stop reason from it. mySessions maps a pid to its registered session, and each started
 * session ends by queuing termination of its own lifetime on the sequential scheduler once
 * SessionFinished turns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Collections.Viewable;
using DPA.Core.Assembler;
using DPA.Core.DataCollector;
using DPA.Core.DataCollector.Dal;
using DPA.Core.DataSessionScope;
using DPA.Core.Model;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl.ProcessTree;
using DPA.Core.Session;
using DPA.Core.Session.Impl;
using JetBrains.Annotations;
using JetBrains.Core;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;
using JetBrains.Threading;
using JetBrains.Util;
using JetBrains.Util.Concurrency.Threading;
using JetBrains.Util.Logging;

namespace DPA.Core.ControllerScope
{
  public partial class RiderMediator : IRiderMediator
  {
    /// <summary>
    /// Used to defer termination of a session lifetime out of the SessionFinished callback, so the
    /// lifetime is not terminated from inside a handler that was advised on it.
    /// </summary>
    [NotNull] private readonly SequentialScheduler myScheduler;
    [NotNull] private readonly ICollectorControllerMode myCollectorControllerMode;
    [NotNull] private readonly ICollectorControllerProvider myCollectorControllerProvider;
    /// <summary>
    /// Queried by CollectParameters in array order; a provider whose ProcessorFacade currently has
    /// no value is skipped.
    /// </summary>
    [NotNull] private readonly IProcessorFacadeProvider[] myProviders;
    [NotNull] private readonly Func<MediatorSessionId> mySessionIdFactory;
    [NotNull] private readonly IChildProcessesMonitor myChildProcessMonitor;
    [NotNull] private readonly Func<MediatorSessionId, ISessionStatistics, Lifetime, IDataSession> myDataSessionScopeFactory;
    [NotNull] private readonly ISolutionStatistics mySolutionStatistics;
    /// <summary>
    /// Parent of every listener, monitoring and redirect lifetime this class defines, so
    /// terminating it ends all of them together with their event subscriptions.
    /// </summary>
    [NotNull] private readonly Lifetime myLifetime;
    /// <summary>
    /// Maps a process id to the parameters and data session registered for it; at most one entry
    /// per pid, added and removed only by the two RegisterSession overloads.
    /// </summary>
    [NotNull] private readonly Dictionary<int, SessionInfo> mySessions = new();

    public RiderMediator([NotNull] SequentialScheduler scheduler,
                         [NotNull] ICollectorControllerMode collectorControllerMode,
                         [NotNull] ICollectorControllerProvider collectorControllerProvider,
                         [NotNull] IProcessorFacadeProvider[] providers,
                         [NotNull] Func<MediatorSessionId> sessionIdFactory,
                         [NotNull] IChildProcessesMonitor childProcessMonitor,
                         [NotNull] Func<MediatorSessionId, ISessionStatistics, Lifetime, IDataSession> dataSessionScopeFactory,
                         [NotNull] ISolutionStatistics solutionStatistics,
                         Lifetime lifetime)
    {
      myScheduler = scheduler ?? throw new ArgumentNullException(nameof(scheduler));
      myCollectorControllerMode = collectorControllerMode ?? throw new ArgumentNullException(nameof(collectorControllerMode));
      myCollectorControllerProvider = collectorControllerProvider;
      myProviders = providers ?? throw new ArgumentNullException(nameof(providers));
      mySessionIdFactory = sessionIdFactory ?? throw new ArgumentNullException(nameof(sessionIdFactory));
      myChildProcessMonitor = childProcessMonitor ?? throw new ArgumentNullException(nameof(childProcessMonitor));
      myDataSessionScopeFactory = dataSessionScopeFactory ?? throw new ArgumentNullException(nameof(dataSessionScopeFactory));
      mySolutionStatistics = solutionStatistics ?? throw new ArgumentNullException(nameof(solutionStatistics));
      myLifetime = lifetime;
    }

    private static readonly ILogger ourLogger = Logger.GetLogger<RiderMediator>();

    /// <summary>
    /// Starts child-process monitoring for a local session, either at once for a known processId or
    /// after StartNotified supplies the pid when processId is null. The monitoring lifetime is
    /// requested from the monitor before any pid is known and ends when the monitor reports
    /// completion or the process never starts.
    /// </summary>
    private void MonitorChildrenOnLocalCollectionSessionInternal([NotNull] IProcessListenerEvents processListenerEvents,
                                                                 [NotNull] BuildConfigurationInfo buildConfigurationInfo,
                                                                 [NotNull] ISessionStatistics sessionStatistics,
                                                                 int? processId)
    {
      var monitoringLifetimeDefinition = Lifetime.Define(myLifetime, "Monitoring_SubTree");
      var monitoringLifetime = monitoringLifetimeDefinition.Lifetime;
      // Requested up front so the monitor is processing for monitoringLifetime even while the pid
      // is still unknown.
      myChildProcessMonitor.RequestProcessing(monitoringLifetime);
      // With no pid yet, everything waits for StartNotified; a ProcessNotStarted event instead
      // tears down both the listener and the monitoring lifetimes, so the earlier
      // RequestProcessing does not outlive a process that never ran.
      if (processId == null)
      {
        var listenerLifetimeDefinition = Lifetime.Define(myLifetime, "ListenerLifetime");
        var listenerLifetime = listenerLifetimeDefinition.Lifetime;

        processListenerEvents.StartNotified.AdviseOnce(listenerLifetime, args =>
        {
          int pid = args.Item1;
          OnStartNotified(pid);
        });

        processListenerEvents.ProcessNotStarted.AdviseOnce(listenerLifetime, _ =>
        {
          listenerLifetimeDefinition.Terminate();
          monitoringLifetimeDefinition.Terminate();
        });
      }
      else
        OnStartNotified(processId.Value);

      // Shared by both branches: counts the start of child monitoring, then monitors the tree
      // under pid. Each discovered child calls HandleChildSession with a fresh statistics object
      // from ChildSessionForked, and the final callback ends monitoringLifetime.
      void OnStartNotified(int pid)
      {
        sessionStatistics.ChildMonitoringStarted();
        myChildProcessMonitor.StartChildProcessesMonitoring(
          pid,
          monitoringLifetime,
          monitoringProcessInfo =>
            HandleChildSession(monitoringProcessInfo, buildConfigurationInfo, sessionStatistics.ChildSessionForked()),
          () => monitoringLifetimeDefinition.Terminate());
      }
    }

    /// <summary>
    /// Variant for a process that is already running: the pid is passed directly, so no listener
    /// lifetime is created.
    /// </summary>
    private void ImmediateMonitorChildrenOnLocalCollectorSession(
      [NotNull] IProcessListenerEvents processListenerEvents,
      [NotNull] BuildConfigurationInfo buildConfigurationInfo,
      [NotNull] ISessionStatistics sessionStatistics,
      int pid)
    {
      MonitorChildrenOnLocalCollectionSessionInternal(processListenerEvents, buildConfigurationInfo, sessionStatistics,
                                                      pid);
    }

    /// <summary>
    /// Variant for a process not yet started: passing null makes the internal method wait for
    /// StartNotified.
    /// </summary>
    private void MonitorChildrenOnLocalCollectorSession([NotNull] IProcessListenerEvents processListenerEvents,
                                                        [NotNull] BuildConfigurationInfo buildConfigurationInfo,
                                                        [NotNull] ISessionStatistics sessionStatistics)
    {
      MonitorChildrenOnLocalCollectionSessionInternal(processListenerEvents, buildConfigurationInfo, sessionStatistics,
                                                      null);
    }

    /// <summary>
    /// Child monitoring for an external collector, where the pid comes from the collector's
    /// SessionStarted control event rather than from the process listener.
    /// </summary>
    private void MonitorChildrenOnExternalCollectorSession([NotNull] IProcessListenerEvents processListenerEvents,
                                                           [NotNull] IControlEvents controlEvents,
                                                           [NotNull] BuildConfigurationInfo buildConfigurationInfo,
                                                           [NotNull] ISessionStatistics sessionStatistics)
    {
      var listenerLifetimeDefinition = Lifetime.Define(myLifetime, "ListenerLifetime");
      var listenerLifetime = listenerLifetimeDefinition.Lifetime;

      var monitoringLifetimeDefinition = Lifetime.Define(myLifetime, "Monitoring_SubTree");
      var monitoringLifetime = monitoringLifetimeDefinition.Lifetime;
      myChildProcessMonitor.RequestProcessing(monitoringLifetime);
      // Counts the start of child monitoring and begins monitoring under the pid reported by the
      // external collector; the completion callback ends monitoringLifetime.
      controlEvents.SessionStarted.AdviseOnce(listenerLifetime, sessionStarted =>
      {
        sessionStatistics.ChildMonitoringStarted();
        myChildProcessMonitor.StartChildProcessesMonitoring(
          sessionStarted.ProcessId,
          monitoringLifetime,
          monitoringProcessInfo => HandleChildSession(monitoringProcessInfo,
                                                      buildConfigurationInfo,
                                                      sessionStatistics.ChildSessionForked()),
          () => monitoringLifetimeDefinition.Terminate());
      });
      // A StopReason arriving after SessionStarted leaves monitoring running; teardown here
      // happens only when the session never reported a start.
      controlEvents.StopReason.AdviseOnce(listenerLifetime, args =>
      {
        // stop notification can be received before SessionStarted notification
        if (!controlEvents.SessionStarted.HasValue())
        {
          listenerLifetimeDefinition.Terminate();
          monitoringLifetimeDefinition.Terminate();
        }
      });
      // A process that never started will never send SessionStarted, so both lifetimes are ended
      // to release the monitor request and the subscriptions.
      processListenerEvents.ProcessNotStarted.AdviseOnce(listenerLifetime, _ =>
      {
        listenerLifetimeDefinition.Terminate();
        monitoringLifetimeDefinition.Terminate();
      });
    }

    /// <summary>
    /// Registers collectorParameters and dataSession in mySessions under the process pid, taken
    /// from processId or from StartNotified when it is null. The entry is removed on
    /// ProcessWillTerminate or ProcessTerminated, whichever fires first.
    /// </summary>
    private void RegisterSession(IProcessListenerEvents processListenerEvents,
                                 CollectorParameters collectorParameters,
                                 IDataSession dataSession,
                                 ILogger logger,
                                 int? processId)
    {
      var listenerLifetimeDefinition = Lifetime.Define(myLifetime, "ListenerLifetime");
      var listenerLifetime = listenerLifetimeDefinition.Lifetime;
      if (processId == null)
      {
        processListenerEvents.StartNotified.AdviseOnce(listenerLifetime, args =>
        {
          int pid = args.Item1;
          RegisterPid(pid);
        });
        // If the process never starts, no pid arrives and nothing is added; ending the listener
        // lifetime drops the StartNotified subscription.
        processListenerEvents.ProcessNotStarted.AdviseOnce(listenerLifetime, _ => listenerLifetimeDefinition.Terminate());
      }
      else
        RegisterPid(processId.Value);

      void RegisterPid(int pid)
      {
        logger.Verbose($"StartNotified received, register session for pid: {pid.ToString()}");
        // A second registration for the same pid is logged and ignored; the existing entry stays
        // and no termination handlers are attached for the duplicate.
        if (mySessions.ContainsKey(pid))
        {
          logger.Error("Session is already registered");
          return;
        }

        mySessions.Add(pid, new SessionInfo(collectorParameters, dataSession));

        // Both events lead to the same cleanup; the first one to fire terminates listenerLifetime,
        // which unsubscribes the other.
        processListenerEvents.ProcessWillTerminate.AdviseOnce(listenerLifetime, _ => OnProcessTerminated());
        processListenerEvents.ProcessTerminated.AdviseOnce(listenerLifetime, _ => OnProcessTerminated());

        void OnProcessTerminated()
        {
          logger.Verbose($"Unregister session for pid: {pid.ToString()}");
          // Guards against a second call, for example if both events arrive before the
          // subscriptions are dropped, so Remove runs only while the entry exists.
          if (mySessions.ContainsKey(pid))
          {
            listenerLifetimeDefinition.Terminate();
            mySessions.Remove(pid);
          }
        }
      }
    }

    /// <summary>
    /// Registration for external sessions: the pid comes from the data session's own SessionStarted
    /// control event, and the entry is removed on its StopReason, both bound to sessionLifetime.
    /// </summary>
    private void RegisterSession(Lifetime sessionLifetime,
                                 CollectorParameters collectorParameters,
                                 IDataSession dataSession,
                                 ILogger logger)
    {
      dataSession.ControlEvents.SessionStarted.AdviseOnce(sessionLifetime, sessionStarted =>
      {
        logger.Verbose($"{nameof(ControlEvents.SessionStarted)} received, register session for pid: {sessionStarted.ProcessId.ToString()}");
        // Dictionary.Add throws if this pid is already registered, unlike the pid-based overload,
        // which logs and returns.
        mySessions.Add(sessionStarted.ProcessId, new SessionInfo(collectorParameters, dataSession));
        // Advised only after registration, so a StopReason cannot remove an entry before it
        // exists.
        dataSession.ControlEvents.StopReason.AdviseOnce(sessionLifetime, _ =>
        {
          logger.Verbose($"{nameof(ControlEvents.StopReason)} received, unregister session for pid: {sessionStarted.ProcessId.ToString()}");
          mySessions.Remove(sessionStarted.ProcessId);
        });
      });
    }

    /// <summary>
    /// Asks each available processor facade for its collector parameters and merges them with
    /// CollectorParameters.Add, starting from a default instance. With no available facades the
    /// default instance is returned unchanged.
    /// </summary>
    private async Task<CollectorParameters> CollectParameters([NotNull] IProcessorFacade.SessionStartingArgs sessionStartingArgs
      , IDataSession dataSession
      , ProcessLifetime processLifetime)
    {
      var aggregatedCollectorParameters = new CollectorParameters();
      foreach (var facade in myProviders.Select(p => p.ProcessorFacade.Maybe.ValueOrDefault).WhereNotNull())
      {
        // Facades are awaited one after another, so the merge order follows the order of
        // myProviders.
        var parameters = await facade.SessionStarting(sessionStartingArgs, dataSession, processLifetime);
        aggregatedCollectorParameters = aggregatedCollectorParameters.Add(parameters);
      }

      return aggregatedCollectorParameters;
    }

    /// <summary>
    /// Sets up a session whose data comes from a collector outside this process: the session is
    /// registered on SessionStarted, the data session is started, and the storage handle is
    /// returned at once. collectorParameters are returned to the caller rather than applied here.
    /// </summary>
    public ProcessResult StartExternalCollectorSession([NotNull] MediatorSessionId sessionId,
                                                       CollectorParameters collectorParameters,
                                                       [NotNull] IDataSession dataSession,
                                                       LifetimeDefinition sessionLifetimeDefinition,
                                                       IProcessListenerEvents processListenerEvents,
                                                       bool requiresDetacher)
    {
      var logger = ourLogger.GetSublogger($"Mediator_External_{sessionId.ToString()}");
      var sessionLifetime = sessionLifetimeDefinition.Lifetime;
      var sessionStorage = dataSession.StreamingStorage;
      string detachName = null;
      // With a detacher, its event name goes back in the result; otherwise the detach name stays
      // null.
      if (requiresDetacher)
      {
        var detacher = new Detacher(sessionLifetime, sessionId);
        detachName = detacher.EventName;
        // Detach is called only when ProcessWillTerminate reports false; a true value means the
        // process is being destroyed and no detach is issued.
        processListenerEvents.ProcessWillTerminate.AdviseOnce(sessionLifetime, willTerminate =>
        {
          if (!willTerminate)
            detacher.Detach();
        });
      }

      // Registered before StartSession so the SessionStarted control event from the collector
      // cannot be missed.
      RegisterSession(sessionLifetime, collectorParameters, dataSession, logger);

      dataSession.StartSession();

      // Only a transition to true ends the session; the termination itself is queued on
      // myScheduler instead of running inside this callback.
      dataSession.SessionFinished.Advise(sessionLifetime, isFinished =>
      {
        if (!isFinished)
          return;
        logger.Verbose("Streaming finished received");
        myScheduler.Queue(() =>
        {
          sessionLifetimeDefinition.Terminate();
          logger.Verbose("Session lifetime terminated");
        });
      });

      logger.Verbose($"Applied collector parameters: {collectorParameters}");
      // The storage file handle is wrapped for the current process so the external collector can
      // write into this session's streaming storage.
      return new ProcessResult(sessionId, collectorParameters, InterProcessHandle.CreateForCurrentProcess(sessionStorage.StorageFileHandle), detachName);
    }

    /// <summary>
    /// Shared body of the local and immediate starts. With a known processId the CLR session is set
    /// up before the returned task completes; with a null processId setup runs later,
    /// fire-and-forget, when StartNotified delivers the pid. The result always carries empty
    /// parameters and no handle, because the parameters go straight to the collector controller.
    /// </summary>
    private async Task<ProcessResult> StartLocalCollectorSessionInternal([NotNull] MediatorSessionId sessionId,
                                                                         DpaAppliedMode dpaAppliedMode,
                                                                         [NotNull]
                                                                         IAsyncCollectorController collectorController,
                                                                         CollectorParameters collectorParameters,
                                                                         [NotNull] IDataSession dataSession,
                                                                         LifetimeDefinition sessionLifetimeDefinition,
                                                                         IProcessListenerEvents processListenerEvents,
                                                                         int? processId)
    {
      var logger = ourLogger.GetSublogger($"Mediator_Local_{sessionId.ToString()}");
      var sessionLifetime = sessionLifetimeDefinition.Lifetime;

      if (processId == null)
        processListenerEvents.StartNotified.AdviseOnce(sessionLifetime, args =>
        {
          int pid = args.Item1;
          // The second StartNotified value is an optional debugger process id, carried over as
          // uint? so a missing value stays null.
          uint? debuggerProcessId = args.Item2 == null ? null : (uint?)args.Item2.Value;
          // Runs without awaiting because an event handler cannot await; failures inside
          // implementTofocus are not observed here.
          TaskEx.NoAwait(implementTofocus(pid, debuggerProcessId));
        });
      else
        await implementTofocus(processId.Value, null);
      // Advised after the immediate branch, so for an already known pid it only applies if the
      // event is still raised afterwards; it records the ProcessNotStarted finish reason and ends
      // the whole session.
      processListenerEvents.ProcessNotStarted.AdviseOnce(sessionLifetime, _ =>
      {
        logger.Verbose("ProcessNotStarted received");
        dataSession.SessionStatistics.SessionFinished(SessionFinishReason.ProcessNotStarted);
        sessionLifetimeDefinition.Terminate();
      });

      return new ProcessResult(sessionId, new CollectorParameters(), null, null);

      // Creates a per-process lifetime, optionally checks for a profiler, creates the CLR session
      // for pid, then starts the data session. processTerminating and stopReason are passed to the
      // collector controller and updated later by the termination and profiler handlers.
      async Task implementTofocus(int pid, uint? debuggerProcessId)
      {
        logger.Verbose($"{nameof(IProcessListenerEvents.StartNotified)} received, pid: {pid}");

        // Nested under sessionLifetime, so it ends with the session or earlier, when the process
        // terminates or the profiler monitor disables collection.
        var processLifetimeDefinition = Lifetime.Define(sessionLifetime, "ProcessLifetime");
        var processTerminating = new ViewableProperty<bool>(false);
        var stopReason = new ViewableProperty<CollectorSessionStopReason>(CollectorSessionStopReason.Unknown);
        var processLifetime = processLifetimeDefinition.Lifetime;

        IReadonlyProperty<bool> disabledProperty = null;
        // In EnabledAwaitProfiler mode a failed profiler-event lookup aborts processing without
        // awaiting it and returns early, so no CLR session is created and the data session is
        // never started.
        if (dpaAppliedMode == DpaAppliedMode.EnabledAwaitProfiler)
        {
          if (!ProfilerEventMonitor.TryGetProfilerAttachedEvent(sessionLifetimeDefinition.Lifetime, pid, logger,
                                                                out disabledProperty))
          {
            logger.Verbose("Disabled by disable monitor on starting");
            stopReason.Value = CollectorSessionStopReason.Profiler;
            dataSession.AbortProcessingAsync(CollectorSessionStopReason.ProcessUnderProfiling);
            return;
          }
        }

        // A terminated process is treated like ProcessWillTerminate with willBeDestroyed set to
        // true.
        processListenerEvents.ProcessTerminated.AdviseOnce(sessionLifetime, exitCode =>
        {
          OnProcessWillTerminate(true);
        });
        // Subscribed before CreateClrSessionAsync is awaited, so termination reported while the
        // CLR session is being created still ends processLifetime.
        processListenerEvents.ProcessWillTerminate.AdviseOnce(sessionLifetime, OnProcessWillTerminate);

        // processTerminating is raised only when the process will be destroyed, while
        // processLifetime ends in both cases.
        void OnProcessWillTerminate(bool willBeDestroyed)
        {
          logger.Verbose($"{nameof(IProcessListenerEvents.ProcessWillTerminate)} willBeDestroyed: {willBeDestroyed}");
          if (willBeDestroyed)
            processTerminating.Value = true;
          processLifetimeDefinition.Terminate();
        }


        logger.Verbose($"Applied collector parameters: {collectorParameters}");

        // Awaited before the disable handler and StartSession, so those run only after the
        // controller has finished creating the CLR session.
        await collectorController.CreateClrSessionAsync(processLifetime, processTerminating, stopReason,
                                                        collectorParameters, pid,
                                                        InterProcessHandle.CreateForCurrentProcess(
                                                          dataSession.StreamingStorage.StorageFileHandle),
                                                        debuggerProcessId);

        // disabledProperty is non-null only in EnabledAwaitProfiler mode after a successful
        // lookup; its first notification sets the stop reason to Profiler and ends
        // processLifetime, leaving sessionLifetime to end through SessionFinished.
        disabledProperty?.AdviseOnce(sessionLifetime, a =>
        {
          logger.Verbose("Disabled by disable monitor");
          stopReason.Value = CollectorSessionStopReason.Profiler;
          processLifetimeDefinition.Terminate();
        });

        dataSession.StartSession();

        // Same teardown as the other starts: once SessionFinished is true,
        // sessionLifetimeDefinition is terminated later on myScheduler.
        dataSession.SessionFinished.Advise(sessionLifetime, isFinished =>
        {
          if (!isFinished)
            return;
          logger.Verbose("SessionFinished received");
          myScheduler.Queue(() =>
          {
            sessionLifetimeDefinition.Terminate();
            logger.Verbose("Session lifetime terminated");
          });
        });
      }
    }

    /// <summary>
    /// For a process that is already running: processId is known, so the returned task completes
    /// only after the CLR session has been created.
    /// </summary>
    public Task<ProcessResult> StartImmediateCollectorSession([NotNull] MediatorSessionId sessionId,
                                                              DpaAppliedMode dpaAppliedMode,
                                                              [NotNull] IAsyncCollectorController collectorController,
                                                              CollectorParameters collectorParameters,
                                                              [NotNull] IDataSession dataSession,
                                                              [NotNull] IProcessListenerEvents processListenerEvents,
                                                              [NotNull] LifetimeDefinition sessionLifetimeDefinition,
                                                              int processId)
    {
      return StartLocalCollectorSessionInternal(sessionId, dpaAppliedMode, collectorController, collectorParameters,
                                                dataSession, sessionLifetimeDefinition, processListenerEvents,
                                                processId);
    }

    /// <summary>
    /// For a process that has not started yet: the returned task completes at once, and collection
    /// begins when StartNotified arrives.
    /// </summary>
    public Task<ProcessResult> StartLocalCollectorSession([NotNull] MediatorSessionId sessionId,
                                                          DpaAppliedMode dpaAppliedMode,
                                                          [NotNull]
                                                          IAsyncCollectorController collectorController,
                                                          CollectorParameters collectorParameters,
                                                          [NotNull] IDataSession dataSession,
                                                          [NotNull] IProcessListenerEvents processListenerEvents,
                                                          [NotNull] LifetimeDefinition sessionLifetimeDefinition)
    {
      return StartLocalCollectorSessionInternal(sessionId, dpaAppliedMode, collectorController, collectorParameters,
                                                dataSession, sessionLifetimeDefinition, processListenerEvents, null);
    }

    /// <summary>
    /// Carries debugger dispatching over from an existing session for the same process into the new
    /// session's collectorParameters, which are changed in place through ref. Returns true only
    /// when debug is set and the existing parameters include DispatchDebugger; for example, debug
    /// false returns false and leaves the flags as they were.
    /// </summary>
    private bool DuplicateSessionUpdateDebugEvents(bool debug, SessionInfo existingSessionInfo,
                                                   ref CollectorParameters collectorParameters,
                                                   IDataSession dataSession, Lifetime sessionLifetime)
    {
      if (debug)
      {
        if (existingSessionInfo.CollectorParameters.Flags.HasFlag(CollectFlags.DispatchDebugger))
        {
          collectorParameters.Flags |= CollectFlags.DispatchDebugger;
          // In EventPipe mode the new session also gets WriteDebugger, and its debugger break
          // events are linked to the existing session's ClrEvents for as long as sessionLifetime
          // lasts.
          if (myCollectorControllerMode.Mode == CollectorControllerMode.EventPipe)
          {
            collectorParameters.Flags |= CollectFlags.WriteDebugger;
            ClrEventsEx.RedirectDebuggerBreakEvents(dataSession.ClrEvents, sessionLifetime,
                                                    existingSessionInfo.DataSession.ClrEvents);
          }

          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Mirrors the SessionStarted and StopReason control events of an existing session into
    /// controlEvents. The forwarding lifetime ends after the first StopReason or when myLifetime
    /// ends; a session that never stops keeps it open until then.
    /// </summary>
    private void RedirectSessionControlEvents(MediatorSessionId sessionId, SessionInfo existingSessionInfo,
                                              ControlEvents controlEvents)
    {
      var logger = ourLogger.GetSublogger($"Mediator_Redirect_{sessionId.ToString()}");
      var sessionLifetimeDefinition = Lifetime.Define(myLifetime, $"SessionLifetime for {sessionId.ToString()}");
      var sessionLifetime = sessionLifetimeDefinition.Lifetime;
      existingSessionInfo.DataSession.ControlEvents.SessionStarted.AdviseOnce(sessionLifetime,
                                                                              sessionStarted =>
                                                                                controlEvents.SessionStartedController
                                                                                  .Value = sessionStarted);

      // Forwarding the stop reason is the last step, so the redirect lifetime is terminated right
      // after it.
      existingSessionInfo.DataSession.ControlEvents.StopReason.AdviseOnce(sessionLifetime, reason =>
      {
        logger.Verbose($"existingSessionInfo {nameof(ControlEvents.StopReason)} received reason: {reason.ToString()}");
        controlEvents.StopReasonController.Value = reason;
        sessionLifetimeDefinition.Terminate();
      });
    }

    /// <summary>
    /// External session that depends on an existing session: no Detacher is created, only its name
    /// is derived from sessionId, and the existing session's stop reason drives this one. The data
    /// session starts immediately, without waiting for any control event.
    /// </summary>
    private ProcessResult StartExternalCollectorDependentSession(MediatorSessionId sessionId,
                                                                 CollectorParameters collectorParameters,
                                                                 SessionInfo existingSessionInfo,
                                                                 LifetimeDefinition sessionLifetimeDefinition,
                                                                 IDataSession dataSession)
    {
      var logger = ourLogger.GetSublogger($"Mediator_ExternalDependent_{sessionId.ToString()}");
      var sessionLifetime = sessionLifetimeDefinition.Lifetime;
      var detachName = Detacher.GetName(sessionId);
      logger.Verbose($"Dependent {collectorParameters.ToString()}");
      var sessionStorage = dataSession.StreamingStorage;
      dataSession.StartSession();

      // Copies the existing session's stop reason into this data session and signals the profiler
      // event named after this session's detacher, bound to sessionLifetime.
      existingSessionInfo.DataSession.ControlEvents.StopReason.AdviseOnce(sessionLifetime, reason =>
      {
        logger.Verbose($"existingSessionInfo {nameof(ControlEvents.StopReason)} received reason: {reason.ToString()}");
        dataSession.ControlEventsController.StopReasonController.Value = reason;
        ProfilerEventMonitor.ProfilerEvent.Signal(detachName);
      });

      dataSession.SessionFinished.Advise(sessionLifetime, isFinished =>
      {
        if (!isFinished)
          return;
        logger.Verbose("Streaming finished received");
        myScheduler.Queue(() =>
        {
          sessionLifetimeDefinition.Terminate();
          logger.Verbose("Session lifetime terminated");
        });
      });
      // Returns the given parameters, a handle to this session's storage and the derived detach
      // name, with the extra true argument set for this dependent variant.
      return new ProcessResult(sessionId, collectorParameters, InterProcessHandle.CreateForCurrentProcess(sessionStorage.StorageFileHandle), detachName, true);
    }

    /// <summary>
    /// Local session that depends on an existing session for the same pid: the CLR session is bound
    /// to sessionLifetime and reads its stop reason from the existing session's control events, so
    /// it stops when that session does.
    /// </summary>
    private void StartLocalCollectorDependentSession(MediatorSessionId sessionId,
                                                     int pid,
                                                     IAsyncCollectorController collectorController,
                                                     CollectorParameters collectorParameters,
                                                     SessionInfo existingSessionInfo,
                                                     LifetimeDefinition sessionLifetimeDefinition,
                                                     IDataSession dataSession,
                                                     IProcessListenerEvents processListenerEvents)
    {
      var logger = ourLogger.GetSublogger($"Mediator_LocalDependent_{sessionId.ToString()}");
      var sessionLifetime = sessionLifetimeDefinition.Lifetime;
      logger.Verbose($"Dependent {collectorParameters.ToString()}");
      // Unlike the standalone local start, no process lifetime is defined; termination only raises
      // processTerminating, and the session ends through SessionFinished or its own lifetime.
      var processTerminating = new ViewableProperty<bool>(false);
      processListenerEvents.ProcessTerminated.AdviseOnce(sessionLifetime, exitCode => { OnProcessWillTerminate(true); });
      processListenerEvents.ProcessWillTerminate.AdviseOnce(sessionLifetime, OnProcessWillTerminate);

      void OnProcessWillTerminate(bool willBeDestroyed)
      {
        logger.Verbose($"{nameof(IProcessListenerEvents.ProcessWillTerminate)} willBeDestroyed: {willBeDestroyed}");
        if (willBeDestroyed)
          processTerminating.Value = true;
      }

      // Started without awaiting and without a debugger pid; StartSession below runs without
      // waiting for the CLR session to be created.
      TaskEx.NoAwait(collectorController.CreateClrSessionAsync(
                       sessionLifetime,
                       processTerminating,
                       existingSessionInfo.DataSession.ControlEvents
                                          .StopReason
                        , collectorParameters,
                       pid,
                       InterProcessHandle.CreateForCurrentProcess(
                         dataSession.StreamingStorage.StorageFileHandle)));

      dataSession.StartSession();

      // Ends the dependent session the same way as the others, by queuing termination on
      // myScheduler once SessionFinished becomes true.
      dataSession.SessionFinished.Advise(sessionLifetime, isFinished =>
      {
        if (!isFinished)
          return;
        logger.Verbose("Streaming finished received");
        myScheduler.Queue(() =>
        {
          sessionLifetimeDefinition.Terminate();
          logger.Verbose("Session lifetime terminated");
        });
      });
    }

    /// <summary>
    /// Value stored per pid in mySessions; dependent sessions use it to reach the original
    /// session's parameters, control events and ClrEvents.
    /// </summary>
    private record struct SessionInfo(CollectorParameters CollectorParameters, IDataSession DataSession);
  }
}
