/*
 * Starts an event collector session against the debuggee and streams its debugger IPC events into
 * a signal. Start returns without doing anything for remote debugging or when the process id is
 * unknown. Otherwise it builds a collector controller in ETW or EventPipe mode and opens a CLR
 * session that writes into a new streaming storage. A background task then waits for the session
 * start through DataReader and polls events until the end is reported or the lifetime ends.
 * Exceptions raised during setup go through myLogger.Catch.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using DPA.Core.Assembler;
using DPA.Core.DataCollector;
using DPA.Core.Processing;
using DPA.Core.Session;
using DPA.Core.Util;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Debugger.Worker;
using JetBrains.Lifetimes;
using JetBrains.Threading;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Client;

namespace JetBrains.Debugger.DebugInjector;

public class EtwEventsProvider
{
  private IDebuggerSession mySession;

  public EtwEventsProvider(IDebuggerSession session, IDebuggerWorkerOptions options)
  {
    mySession = session;
    myLogger = Logger.GetLogger<EtwEventsProvider>();
    Options = (DebuggerWorkerOptions)options;
  }

  private DebuggerWorkerOptions Options { get; }

  public void Start(Lifetime lifetime, ISignal<DebuggerEvent> signal)
  {
    myLogger.Verbose("Debugger DebugInjector Start");
    if (Options.RemoteDebug)
    {
      // Remote sessions start nothing, so the signal never fires.
      return;
    }
    myLogger.Catch(() =>
    {
      var processId = mySession.GetProcessInfo().Id;
      // Without a process id no collector session is created.
      if (processId == null) return;
      var controller = CreateCollectorController(lifetime);
      var storage = StartSession(lifetime, controller, (int)processId);
      StartReadingEvents(lifetime, storage, signal);

      lifetime.OnTermination(() =>
      {
        myLogger.Verbose("Debugger DebugInjector terminating.");
      });
    });
  }

  [NotNull]
  private ICollectorController CreateCollectorController(Lifetime lifetime)
    {
      CollectorControllerMode collectorControllerMode;
      switch (Options.DpaCollectorMode)
      {
        case DebuggerWorkerOptions.CollectorControllerMode.Server:
          collectorControllerMode = CollectorControllerMode.ETW;
          break;
        case DebuggerWorkerOptions.CollectorControllerMode.Client:
          collectorControllerMode = CollectorControllerMode.EventPipe;
          break;
        default:
          // Any other mode throws here, inside the Catch wrapper in Start.
          throw new ArgumentOutOfRangeException("DpaCollectorMode", Options.DpaCollectorMode, null);
      }
      return CollectorControllerUtil.CreateCollectorController(lifetime, collectorControllerMode, CREATE_CONTROLLER_TIMEOUT, null);
    }

  [NotNull]
  private StreamingStorage StartSession(Lifetime lifetime, [NotNull] ICollectorController controller, int processId)
  {
    var storage = new StreamingStorage(lifetime);
    // The storage file handle is shared with the collector so it can write the events that
    // DataReader later reads.
    var interProcessHandle = InterProcessHandle.CreateForCurrentProcess(storage.StorageFileHandle);
    // The session collects debugger events for the debuggee and is given this process's id. The
    // stop reason property is created here and not observed.
    controller.CreateClrSession(lifetime, null, new ViewableProperty<CollectorSessionStopReason>(default(CollectorSessionStopReason)), new CollectorParameters(CollectFlags.CollectDebugger, null, null, null), processId, interProcessHandle, (uint)Process.GetCurrentProcess().Id);
    myLogger.Verbose("Debugger attached for debugger monitoring");
    return storage;
  }

  private void StartReadingEvents(Lifetime lifetime, [NotNull] IStreamingStorage storage, [NotNull] ISignal<DebuggerEvent> signal)
  {
    // Reading runs on the thread pool and is not awaited, so Start returns at once. The task is
    // tied to the lifetime.
    Task.Run(async () =>
    {
      var reader = new DataReader(lifetime, storage);
      myLogger.Verbose("await ProcessSessionStart");
      var started = await ProcessSessionStart(lifetime, reader);
      myLogger.Verbose($"started: {started}");
      if (!started)
      {
        // No runtime section, or a device-characteristics event came first, so there is nothing to
        // read.
        return;
      }
      await PollEvents(lifetime, reader, signal);
      myLogger.Verbose("finish read events");
    }, lifetime).NoAwait();
  }

  private async static Task<bool> ProcessSessionStart(Lifetime lifetime, [NotNull] DataReader reader)
  {
    bool isStarted;
    while (!reader.TryProcessServiceSection(out isStarted))
    {
      // Checks every 100 ms. The delay is cancelled when the lifetime ends, which also ends the
      // task.
      await Task.Delay(100, lifetime);
    }
    return isStarted;
  }

  private async static Task PollEvents(Lifetime lifetime, [NotNull] DataReader reader, ISignal<DebuggerEvent> signal)
  {
    while (lifetime.IsAlive)
    {
      var hasEvent = true;
      // All ready events are fired before the loop sleeps for 50 ms.
      while (hasEvent)
      {
        var e = reader.TryReadEvent(out var reachedEnd);
        if (e != null)
        {
          signal.Fire(e.Value);
        }
        else
        {
          hasEvent = false;
        }
        // reachedEnd is set only on a call that returned no event, so no event is skipped by
        // returning here.
        if (reachedEnd)
        {
          return;
        }
      }
      await Task.Delay(50, lifetime);
    }
  }

  /// <summary>
  /// Passed to the controller factory as its creation timeout.
  /// </summary>
  private const int CREATE_CONTROLLER_TIMEOUT = 10000;
  private readonly JetBrains.Util.ILogger myLogger;
}
