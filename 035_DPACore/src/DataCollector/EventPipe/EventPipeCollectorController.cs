/*
 * Controls a collector reached through DpaCollectorApi on a fixed Unix socket path, using
 * synchronous calls. It can register the collector's log files, which are matched by the current
 * process PID. It stops the collector when the controller lifetime ends. Process and CLR sessions
 * are started under a shared lock. Each session's stop is tied to the intersection of the session
 * lifetime and the controller lifetime, so the session ends when either one ends. The provider
 * class at the end exposes a single AsyncEventPipeCollectorController created at construction.
 */
using System;
using System.Diagnostics;
using System.Linq;
using DPA.Core.Assembler;
using DPA.Core.Processing;
using DPA.Core.Util;
using Microsoft.Win32.SafeHandles;

using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Diagnostics;
using JetBrains.Etw;
using JetBrains.Lifetimes;
using JetBrains.Annotations;
using JetBrains.Util;

namespace DPA.Core.DataCollector.EventPipe
{
  public class EventPipeCollectorController : ICollectorController
  {
    public EventPipeCollectorController(Lifetime lifetime, FileSystemPath logDir, ILogsCollector logsCollector = null)
    {
      myLifetime = lifetime;
      var collectorSocket = "/tmp/jb-dpa-process-monitor.sock";

      // Log files are registered only when a log directory is given and a logs collector is
      // supplied.
      if (logDir.IsNotEmpty && logsCollector != null)
      {
        var filesByMask = new FilesByMask(logDir, $"JetBrains.DPA.Collector*{Process.GetCurrentProcess().Id}.log");
        logsCollector.RegisterLogFilesByMask(filesByMask);
      }

      myDpaCollectorApi = new DpaCollectorApi(lifetime, collectorSocket, logDir.FullPath);

      lifetime.OnTermination(() => myDpaCollectorApi.StopDpaCollector());
    }

    public void CreateProcessSession(Lifetime lifetime, SafeFileHandle streamingFileHandle, IReadonlyProperty<CollectorSessionStopReason> stopReason)
    {
      if (streamingFileHandle == null)
        throw new ArgumentNullException(nameof(streamingFileHandle));

      // The lock serializes calls into DpaCollectorApi from concurrent session requests.
      lock (myLock)
      {
        var sessionId = myDpaCollectorApi.StartCollectingProcesses((uint)(int)streamingFileHandle.DangerousGetHandle());
        // The stop is registered on the intersected lifetime, so it fires when the session or the
        // whole controller ends, whichever comes first.
        lifetime.Intersect(myLifetime).OnTermination(() => myDpaCollectorApi.StopSession(sessionId, (uint)stopReason.Value));
      }
    }

    public void CreateClrSession(Lifetime lifetime, IReadonlyProperty<bool> processTerminating, IReadonlyProperty<CollectorSessionStopReason> stopReason,
      CollectorParameters collectorParameters, int targetPid, InterProcessHandle streamingFileHandle, uint? debuggerWorkerPid)
    {
      lock (myLock)
      {
        // Bracket starts the session now and hands the returned session id to OnSessionTermination
        // when the intersected lifetime ends.
        lifetime
          .Intersect(myLifetime)
          .Bracket(
            () => myDpaCollectorApi.StartCollectingClr(
              (uint)targetPid,
              (uint)streamingFileHandle.Handle,
              (ulong)collectorParameters.Flags,
              collectorParameters.RefreshInterval,
              collectorParameters.EventCountersProviders?.Select(x => x.ProviderName) ?? Array.Empty<string>(),
              collectorParameters.MetricsProviderInfo?.MetricsToString(),
              collectorParameters.RefreshInterval,
              collectorParameters.MetricsProviderInfo?.MaxTimeSeries,
              collectorParameters.MetricsProviderInfo?.MaxHistograms,
              debuggerWorkerPid),
            sessionId => OnSessionTermination(sessionId, processTerminating, stopReason));
      }
    }

    public void CreateClrSession(Lifetime lifetime, IReadonlyProperty<bool> processTerminating, IReadonlyProperty<CollectorSessionStopReason> stopReason,
      CollectorParameters collectorParameters, int targetPid, int handleOwnerPid, int handle, uint? debuggerWorkerPid)
    {
      lock (myLock)
      {
        lifetime
          .Intersect(myLifetime)
          .Bracket(
            () => myDpaCollectorApi.StartCollectingClr2(
              (uint)targetPid,
              (uint)handleOwnerPid,
              (uint)handle,
              (ulong)collectorParameters.Flags,
              collectorParameters.RefreshInterval,
              collectorParameters.EventCountersProviders?.Select(x => x.ProviderName) ?? Array.Empty<string>(),
              collectorParameters.MetricsProviderInfo?.MetricsToString(),
              collectorParameters.RefreshInterval,
              collectorParameters.MetricsProviderInfo?.MaxTimeSeries,
              collectorParameters.MetricsProviderInfo?.MaxHistograms,
              debuggerWorkerPid),
            sessionId => OnSessionTermination(sessionId, processTerminating, stopReason));
      }
    }

    private void OnSessionTermination(
      uint sessionId,
      IReadonlyProperty<bool> processTerminating,
      IReadonlyProperty<CollectorSessionStopReason> stopReason)
    {
      // If the target process is terminating, the session is left to finish on its own instead of
      // being stopped. When processTerminating has no value, it reads as false and the session is
      // stopped with the current stop reason.
      if (processTerminating.Maybe.ValueOrDefault)
        myDpaCollectorApi.WaitForSessionFinish(sessionId);
      else
        myDpaCollectorApi.StopSession(sessionId, (uint)stopReason.Value);
    }

    public void AbortCollecting(int errorCode, int targetPid, int handleOwnerPid, int handle, CollectFlags flags)
    {
      lock (myLock)
      {
        myDpaCollectorApi.AbortCollecting((uint)targetPid, (uint)handleOwnerPid, (uint)handle, (ulong)flags, (uint)errorCode);
      }
    }

    public void CollectCollectorLogs()
    {
    }

    public CollectorControllerMode Mode => CollectorControllerMode.EventPipe;

    /// <summary>
    /// Created as true.
    /// </summary>
    public IProperty<bool> IsAvailable { get; } = new Property<bool>(nameof(EventPipeCollectorController) + "." + nameof(IsAvailable), true);

    private readonly Lifetime myLifetime;
    private readonly DpaCollectorApi myDpaCollectorApi;
    private readonly object myLock = new();
  }

  public class EventPipeCollectorControllerProvider : ICollectorControllerProvider
  {
    public IReadonlyProperty<IAsyncCollectorController> CollectorController => myCollectorController;

    public EventPipeCollectorControllerProvider([NotNull]ILogsCollector logsCollector, Lifetime lifetime)
    {
      // The property is set once in the constructor, and this class never replaces it afterwards.
      myCollectorController.Value = new AsyncEventPipeCollectorController(lifetime, CollectorControllerUtil.GetLogDirectory(), logsCollector);
    }

    private readonly ViewableProperty<IAsyncCollectorController> myCollectorController = new ViewableProperty<IAsyncCollectorController>(null);
  }
}
