/*
 * Pumps events from a Mono soft-debugger virtual machine into the debugger session.
 * RegisterEventsProcessing handles the first event set on the main thread and then starts a
 * long-running background loop. That loop blocks on the VM for each further event set and queues
 * its handling to the main thread. There, HandleEventSet dispatches on the first event's type to
 * the injected processors and resumes threads when the VM asks for it. Break events from a thread
 * other than the current one wait in a locked list until DequeueEventsForFirstThread or
 * RemoveQueuedBreakEvents drains them. When the loop ends, a target-exited event is queued with
 * the VM's exit code, or 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Threading;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugger.Soft;
using Mono.Debugger.Soft.Mono.Debugger.Soft;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Events;
using Mono.Debugging.Soft.Threads;
using Mono.Debugging.Soft.Utils;
using Mono.Debugging.Threading;

namespace Mono.Debugging.Soft.RuntimeEvents;

[DebuggerSessionComponent(typeof(SoftDebuggerType))]
public class SoftRuntimeEventsManager : IRuntimeEventsManager
{
  /// <summary>
  /// Re-evaluated on every read; true when the VM version lacks the correct startup suspend policy.
  /// It routes reads through GetNextEventSetWithStartupHack and enables the inconsistency check in
  /// EventHandler.
  /// </summary>
  private bool StartupHackNeeded => !VirtualMachineVersionEx.VM_STARTUP_EVENT_HasCorrectSuspendPolicy(Session.VirtualMachine.Version);

  #region Properties 

  [Injected]
  public SoftDebuggerSession Session { get; protected internal set; }

  [Injected]
  public IQueuedTasks QueuedTasks { get; protected internal set; }

  [Injected]
  public Lifetime Lifetime { get; protected internal set; }

  [Injected]
  public SoftThreadsManager ThreadsManager { get; protected internal set; }

  [Injected]
  public SoftAppDomainEventsProcessor AppDomainEventsProcessor { get; protected internal set; }

  [Injected]
  public SoftAssemblyEventsProcessor AssemblyEventsProcessor { get; protected internal set; }

  [Injected]
  public SoftThreadEventsProcessor ThreadEventsProcessor { get; protected internal set; }

  [Injected]
  public SoftUserLogEventsProcessor UserLogEventsProcessor { get; protected internal set; }

  [Injected]
  public SoftBreakEventsProcessor BreakEventsProcessor { get; protected internal set; }

  [Injected]
  public SoftHotReloadEventsProcessor HotReloadEventsProcessor { get; protected internal set; }
  #endregion

  public ISignal<Unit> ProcessStarted { get; } = new Signal<Unit>();

  public ISignal<TypeMirror> TypeLoaded { get; } = new Signal<TypeMirror>();

  private static readonly ILogger ourLogger = Logger.GetLogger<SoftRuntimeEventsManager>();

  /// <summary>
  /// Break events from non-current threads, kept in arrival order; every access locks the list
  /// itself.
  /// </summary>
  private readonly List<Event> myQueuedEvents = new List<Event>();

  #region Fields

  /// <summary>
  /// Set at most once, on the main thread, when the VM delivered another event set before an
  /// earlier one was handled and before any stop event. It makes GetNextEventSetWithStartupHack
  /// probe for a follow-up event after a stop.
  /// </summary>
  private bool myIsInconsistentProtocolState;

  // True, if first stop event was received
  private bool myIsFirstStopEventReceived;

  /// <summary>
  /// Volatile because the reading loop checks it while SetEternalSuspendBreakerModeEnabled and the
  /// loop itself write it. While true, the reader resumes all threads after every 1000 ms without
  /// an event.
  /// </summary>
  private volatile bool myEternalSuspendBreakerModeEnabled;

  #endregion

  #region Event handling

  public void RegisterEventsProcessing()
  {
    // The first event set is read and handled here, before the background loop exists, so the two
    // reads never overlap.
    QueuedTasks.QueueRuntimeEventToMainThread("Sdb vm start event", () =>
    {
      HandleEventSet(Session.VirtualMachine.GetNextEventSet());
      Task.Factory.StartNew(EventHandler, TaskCreationOptions.LongRunning).NoAwait();
    });
  }

  private void EventHandler()
  {
    int? exitCode = null;

    var eventHandlerLifetimeDef = Lifetime.CreateNested();
    var eventHandlerLifetime = eventHandlerLifetimeDef.Lifetime;
    // Counts event sets read; each queued handler captures its own number so the main thread can
    // tell whether the reader has moved on since.
    var timestamp = 0;
    while (eventHandlerLifetime.IsAlive)
    {
      try
      {
        var e = GetNextEventSet(eventHandlerLifetime);

        var localTimestamp = ++timestamp;
        var eventType = e[0].EventType;
        if (eventType is EventType.VMDeath or EventType.VMDisconnect)
        {
          // The exit code is read only from protocol 2.27 on; older VMs and disconnects leave it
          // null, which becomes 0 below.
          if (eventType == EventType.VMDeath && Session.VirtualMachine.Version.AtLeast(2, 27))
            exitCode = ((VMDeathEvent)e[0]).ExitCode;

          break;
        }

        var message = ourLogger.IsTraceEnabled()
          ? $"Soft debugger events: {e.Events.Select(x => x.EventType.ToString()).Join(", ")}"
          : $"Soft debugger events({e.Events.Length})";
        // The reader does not wait for handling, so several sets can be pending on the main
        // thread, handled in queue order.
        QueuedTasks.QueueRuntimeEventToMainThread(message, () =>
        {
          //Some frameworks send the optional initial vm.start event or don't send it at all, but we'll assume it happened
          //If debuggee never stops there, it may lead to vm.Suspend() deadlock (sends a vm.GetNextEventSet() request under the hood) 
          if (StartupHackNeeded && !myIsFirstStopEventReceived && !myIsInconsistentProtocolState &&
              localTimestamp != Volatile.Read(ref timestamp))
          {
            // If this set is number 1 but the counter already reads 2, a second set arrived before
            // the first was handled and before any stop, so the protocol is marked inconsistent.
            myIsInconsistentProtocolState = true;
            ourLogger.Info($"Set {nameof(myIsInconsistentProtocolState)} true");
          }

          QueuedTasks.AssertMainThread();
          try
          {
            HandleEventSet(e);
          }
          catch (Exception ex)
          {
            // Terminating the nested lifetime ends the reader loop, either because the session
            // already exited or because the connection failed.
            if (Session.HasExited)
              eventHandlerLifetimeDef.Terminate();

            if (!Session.HandleException(ex))
              Session.OnDebuggerOutput(true, ex.ToString());

            if (ex is VMDisconnectedException or IOException or SocketException)
              eventHandlerLifetimeDef.Terminate();
          }
        });
      }
      catch (Exception e) when (e.IsOperationCanceled())
      {
        ourLogger.Trace("VirtualMachine.GetNextEventSet() was cancelled by cancellation token");
        break;
      }
      catch (Exception e)
      {
        ourLogger.Error(e, "Unexpected exception while dequeuing event thread");
        break;
      }
    }

    // Terminated on every exit path, including break; the process then gets a 1 ms wait, with
    // SystemException ignored.
    eventHandlerLifetimeDef.Terminate();
    try
    {
      Session.VirtualMachine.Process?.WaitForExit(1);
    }
    catch (SystemException)
    {
    }

    QueuedTasks.QueueRuntimeEventToMainThread($"Soft debugger event: {TargetEventType.TargetExited}", () =>
    {
      Session.OnTargetEvent(new TargetExitedEventArgs(exitCode ?? 0));
    });
  }

  private EventSet GetNextEventSet(Lifetime lifetime)
  {
    if (StartupHackNeeded)
      return GetNextEventSetWithStartupHack(lifetime);
    return Session.VirtualMachine.GetNextEventSet(lifetime: lifetime);
  }

  private EventSet GetNextEventSetWithStartupHack(Lifetime lifetime)
  {
    EventSet eventSet = null;
    // A VM may sit suspended with nothing to report, so each 1000 ms timeout forces a resume of
    // all threads. VMNotSuspendedException shows nothing was suspended, and the mode is switched
    // off.
    while (myEternalSuspendBreakerModeEnabled)
    {
      ourLogger.Trace("SuspendBreaker. Wait for next event");
      // Check that vm.Resume() did not stop main runtime loop.
      eventSet = Session.VirtualMachine.GetNextEventSet(timeout: 1000, lifetime: lifetime);
      if (eventSet != null)
        break;

      try
      {
        ourLogger.Verbose($$"""Next event was not received for {{1000}} ms. Force Resume and wait next event""");
        ThreadsManager.ContinueAllThreadsWithTimeStamp();
      }
      catch (VMNotSuspendedException)
      {
        ourLogger.Verbose($"VMNotSuspendedException. Disable suspend breaker mode");
        myEternalSuspendBreakerModeEnabled = false;
      }
      catch (Exception e) // Should not happen
      {
        myEternalSuspendBreakerModeEnabled = false;
        ourLogger.Error(e, $"Expected exception. Disable suspend breaker mode");
      }
    }

    // A stop event ends breaker mode. If the loop never ran, or the mode was dropped before
    // anything arrived, the read blocks without a timeout.
    if (eventSet != null)
    {
      var eventType = eventSet[0].EventType;
      ourLogger.Trace($$"""SuspendBreaker. Next event received: {{eventType}}""");
      if (IsStopEvent(eventType))
      {
        ourLogger.Info("Stop event was received. Disable suspend break mode");
        myEternalSuspendBreakerModeEnabled = false;
      }
    }
    else
      eventSet = Session.VirtualMachine.GetNextEventSet(lifetime: lifetime);

    // Wait next event until timeout expired. Gathered events if they are received at the same time
    if (!myIsFirstStopEventReceived)
    {
      // When the protocol is consistent, the first stop set is accepted at once. When it is
      // inconsistent, a stop set is accepted only after 300 ms of silence; a set arriving in that
      // window replaces it, turns breaker mode on and is checked again. A non-stop set leaves the
      // first-stop flag unset.
      while (true)
      {
        var eventType = eventSet[0].EventType;
        if (!IsStopEvent(eventType))
          break;

        if (myIsInconsistentProtocolState)
        {
          EventSet next;
          ourLogger.Verbose($"Received stop event {eventType}. Try to get next event for {300} ms");
          next = Session.VirtualMachine.GetNextEventSet(300, lifetime: lifetime);

          if (next != null)
          {
            ourLogger.Verbose($"Received unexpected event {next[0].EventType} after stopping on {eventType} event.  Skip");
            eventSet = next;

            if(!myEternalSuspendBreakerModeEnabled)
            {
              ourLogger.Verbose("Enabled suspend breaker mode");
              myEternalSuspendBreakerModeEnabled = true;
            }
            continue;
          }

          // Unexpected behavior: next event does not received. Long wait for connections, wrong debuggee
          ourLogger.Info($"Next event was not received for {300} ms.");
        }

        ourLogger.Info("First stop event received");
        myIsFirstStopEventReceived = true;
        break;
      }
    }

    return eventSet;
  }

  /// <summary>
  /// The four event types that leave the debuggee stopped for the user.
  /// </summary>
  private static bool IsStopEvent(EventType type)
    => type is EventType.Breakpoint or EventType.Step or EventType.UserBreak or EventType.Exception;

  /// <summary>
  /// Only the first event of the set is dispatched. Break events, and type loads whose processor
  /// reports send, return without the resume step; every other case, including a failed handler,
  /// falls through to it.
  /// </summary>
  private void HandleEventSet(EventSet es)
  {
    LogReceivedEvents(es);

    var e = es[0];
    try
    {
      switch (e)
      {
        case UserBreakEvent:
        case BreakpointEvent:
        case ExceptionEvent:
        case StepEvent:
          ourLogger.Trace($"Received break event {e.EventType} from thread {e.Thread.Id}");
          // With no current thread yet, the break is handled at once and its thread becomes
          // current.
          if (ThreadsManager.CurrentThread != null && e.Thread.Id != ThreadsManager.CurrentThread.Id)
          {
            ourLogger.Trace($"Queued break event {e.EventType} from thread {e.Thread.Id}, current thread: {ThreadsManager.CurrentThread?.Id}");
            QueueBreakEventSet(e);
          }
          else
          {
            ourLogger.Trace($"Processing break event {e.EventType} from thread {e.Thread.Id}, current thread: {ThreadsManager.CurrentThread?.Id ?? -1}");
            HandleBreakEventSetAsync(e);
          }
          return;
        case VMStartEvent vmStart:
          AssemblyEventsProcessor.HandleVmStartEvents();
          break;
        case AppDomainCreateEvent createDomain:
          AppDomainEventsProcessor.HandleAppDomainCreateEvents(createDomain);
          break;
        case AppDomainUnloadEvent unloadDomain:
          AppDomainEventsProcessor.HandleAppDomainUnloadEvents(unloadDomain);
          break;
        case AssemblyLoadEvent loadAssembly:
          AssemblyEventsProcessor.HandleAssemblyLoadEvents(loadAssembly);
          break;
        case AssemblyUnloadEvent unloadAssembly:
          AssemblyEventsProcessor.HandleAssemblyUnloadEvents(unloadAssembly);
          break;
        case TypeLoadEvent typeLoad:
          AssemblyEventsProcessor.HandleTypeLoadEvents(typeLoad, out var send);
          if (!send)
            break;
          ourLogger.Trace("Skip vm.resume after type load event");
          return;
        case ThreadStartEvent threadStart:
          ThreadEventsProcessor.HandleThreadStartEvents(threadStart);
          break;
        case ThreadDeathEvent threadDeath:
          ThreadEventsProcessor.HandleThreadDeathEvents(threadDeath);
          break;
        case UserLogEvent logEvent:
          UserLogEventsProcessor.HandleUserLogEvents(logEvent);
          break;
        case VMDeathEvent _: //No need specific actions
        case VMDisconnectEvent _:
          ourLogger.Info("vm Death event received");
          break;
        case CrashEvent crash:
          ourLogger.Warn($"Vm Crash event received.\nDump:\n{crash.Dump}\nHash: {crash.Hash}");
          break;
        case EnCUpdateEvent enCUpdate:
          HotReloadEventsProcessor.HandleEnCUpdateEvent(enCUpdate);
          break;
        case MethodUpdateEvent methodUpdate:
          HotReloadEventsProcessor.HandleMethodUpdateEvent(methodUpdate);
          break;
        default:
          ourLogger.Trace("Ignoring events of type {0}", e.EventType);
          break;
      }
    }
    catch (VMDisconnectedException) when (Session.HasExited)
    {
      ourLogger.Warn("VM Disconnected, but session already exited");
      // Rethrown so that EventHandler's handler sees the disconnect and stops the reader; any
      // other failure is only logged.
      throw;
    }
    catch (Exception ev)
    {
      ourLogger.Error(ev, "Failed to process event from vm");
    }

    try
    {
      // The VM decides from the set whether it needs a resume; PumpThreads performs it.
      if (Session.VirtualMachine.ShouldResume(es))
        ThreadsManager.PumpThreads();
    }
    catch (VMNotSuspendedException ex)
    {
      // We can ignore this exception because if there was an error while trying to resume it probably means that the event was skipped.
      ourLogger.Trace($"vm.Resume() has thrown an exception in HandleEventSet(): {ex.Message}");
    }
  }

  private void LogReceivedEvents(EventSet es)
  {
    var firstEvent = es.Events[0];
    var firstEventType = firstEvent.EventType;
    ourLogger.Trace($"Received runtime event: {firstEventType}");

    if (es.Events.Length <= 1)
      return;

    // Any mix of types in one set is logged as an error.
    if (es.Events.Any(x => x.EventType != firstEventType))
    {
      var eventsString = es.Events.Select(x => x.EventType.ToString()).Join(", ");
      ourLogger.Error($"Received several events with different event types: {eventsString}");
    }

    if (es.Events.Any(x => x.EventType != EventType.Breakpoint || x.EventType != EventType.Exception))
    {
      ourLogger.Warn($"Received more than one event, first event type: {firstEventType}");
    }

    // Lists each event type with its debugger thread.
    ourLogger.Trace($"Received several break events: {es.Events.Select(e => $"{e.EventType} for thread {e.Thread.GetDebuggerThread(Session)}").Join(", ")}");
  }

  #endregion

  #region Queued break event adding

  private void QueueBreakEventSet(Event @event)
  {
    lock (myQueuedEvents)
    {
      myQueuedEvents.Add(@event);
    }
  }

  /// <summary>
  /// Marks the event's thread as current and recent before processing, so break events from other
  /// threads are queued meanwhile. Failures are logged only while the session is still alive.
  /// </summary>
  private void HandleBreakEventSetAsync(Event @event)
  {
    ThreadMirror thread;
    ThreadsManager.CurrentThread = thread = ThreadsManager.RecentThread = @event.Thread;
    try
    {
      BreakEventsProcessor.HandleBreakEventSet(@event, thread);
    }
    catch (Exception e)
    {
      if (Lifetime.IsAlive && !Session.HasExited)
        ourLogger.Error(e, "Failed to HandleBreakEventSet");
    }
  }

  /// <summary>
  /// Removes queued events whose request is in requests, then calls ContinueAllThreadsWithTimeStamp
  /// once per removed event; removing three events resumes three times.
  /// </summary>
  public void RemoveQueuedBreakEvents(IEnumerable<EventRequest> requests)
  {
    int removed;
    lock (myQueuedEvents)
    {
      removed = myQueuedEvents.RemoveAll(@event => requests.Contains(@event.Request));
    }

    for (var i = 0; i < removed; i++)
    {
      ThreadsManager.ContinueAllThreadsWithTimeStamp();
    }
  }

  /// <summary>
  /// Makes the thread of the oldest queued event current and moves all of that thread's queued
  /// events out under the lock. It handles them outside the lock in arrival order.
  /// </summary>
  public void DequeueEventsForFirstThread()
  {
    List<Event> threadEvents;
    lock (myQueuedEvents)
    {
      ourLogger.Trace("Dequeuing break events from queue");
      if (myQueuedEvents.IsEmpty())
        return;
      ourLogger.Trace("Queue is not empty");
      ourLogger.Trace($"Updated current thread on dequeuing: {ThreadsManager.CurrentThread?.Id ?? -1}");
      ThreadsManager.CurrentThread = myQueuedEvents[0].Thread;
      threadEvents = myQueuedEvents.Where(@event => @event.Thread.Id == ThreadsManager.CurrentThread?.Id).ToList();
      myQueuedEvents.RemoveRange(threadEvents);
    }

    if (Session.HasExited)
      return;

    foreach (var ev in threadEvents)
    {
      try
      {
        HandleBreakEventSetAsync(ev);
      }
      catch (Exception e)
      {
        if (!Session.HandleException(e))
          Session.OnDebuggerOutput(true, e.ToString());
        // Connection-type failures raise TargetExited and skip the remaining events of this
        // thread.
        if (e is VMDisconnectedException or IOException or SocketException)
        {
          Session.OnTargetEvent(new TargetEventArgs(TargetEventType.TargetExited));
          return;
        }
      }
    }
  }

  #endregion

  /// <summary>
  /// The volatile write is seen by the reading loop on its next check.
  /// </summary>
  public void SetEternalSuspendBreakerModeEnabled(bool value) => myEternalSuspendBreakerModeEnabled = value;
}
