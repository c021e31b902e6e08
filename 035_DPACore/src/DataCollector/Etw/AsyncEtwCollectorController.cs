/*
 * Connects asynchronously to an out-of-process ETW collector over a named pipe and turns session
 * start, stop and abort requests into protocol commands. The constructor starts ConnectAsync
 * without awaiting it. ConnectAsync either attaches to a running collector host or launches one,
 * opens the pipe named after the collector PID, and runs a SetDataReceiver plus Ping handshake.
 * Only after that handshake does it publish the protocol object. Every command goes through
 * DoCommandAsync, which checks that the protocol is present and available. StopAsync clears the
 * protocol field first, so later commands see the controller as stopped.
 */
using System;
using System.Diagnostics;
using System.IO.Pipes;
using System.Linq;
using System.Threading.Tasks;
using DPA.Core.Assembler;
using DPA.Core.Processing;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.DataFlow;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Util.Logging;
using JetBrains.Threading;
using Microsoft.Win32.SafeHandles;
using JetBrains.Util;

namespace DPA.Core.DataCollector.Etw
{
  public partial class AsyncEtwCollectorController : IAsyncCollectorController
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<AsyncEtwCollectorController>();
    /// <summary>
    /// Passed to NamedPipeClientStream.Connect as whole milliseconds, which is 5000 for the
    /// five-second value.
    /// </summary>
    private static readonly TimeSpan ourCollectorConnectionTimeout = TimeSpan.FromSeconds(5);

    private readonly Lifetime myLifetime;
    private readonly IEtwCollectorHost myEtwCollectorHost;

    private NamedPipeClientStream myPipeStream;
    private AsyncEtwCollectorProtocol myEtwCollectorProtocol;
    /// <summary>
    /// A nested lifetime of myLifetime that scopes the protocol, so StopAsync can end the protocol
    /// without ending the controller's own lifetime.
    /// </summary>
    private LifetimeDefinition myEtwCollectorProtocolLifetimeDefinition;
    private int myCollectorPid;

    public IProperty<bool> IsAvailable { get; }

    public IReadonlyProperty<bool> IsStopped => myIsStopped;
    private readonly ViewableProperty<bool> myIsStopped = new ViewableProperty<bool>(false);

    public AsyncEtwCollectorController(Lifetime lifetime, IEtwCollectorHost etwCollectorHost)
    {
      myLifetime = lifetime;
      myEtwCollectorHost = etwCollectorHost;
      IsAvailable = new Property<bool>(nameof(AsyncEtwCollectorController) + "." + nameof(IsAvailable), false);

      // Not awaited, so commands issued before the handshake finishes find myEtwCollectorProtocol
      // null and are treated as sent to a stopped collector.
      ConnectAsync().NoAwait();

      // Termination only schedules the stop, because StopAsync reports its errors through the
      // returned task instead of throwing.
      lifetime.OnTermination(() => StopAsync().NoAwait());
    }

    private async Task DoCommandAsync(Func<Task> command, bool failIfCollectorStopped = true)
    {
      // The generic overload returns null when the collector is stopped or replies with a
      // CollectorException, and the null-coalescing turns that into an already completed task so
      // awaiting it does not throw.
      await ((Task)DoCommandAsync(async () =>
      {
        await command();

        return Unit.Instance;
      }, failIfCollectorStopped) ?? Task.CompletedTask);
    }

    /// <summary>
    /// Returns null rather than a task in two cases: the collector is stopped and
    /// failIfCollectorStopped is false, or the command throws CollectorException synchronously. Any
    /// other synchronous exception is rethrown after a log collection attempt.
    /// </summary>
    private Task<T> DoCommandAsync<T>(Func<Task<T>> command, bool failIfCollectorStopped = true)
    {
      try
      {
        // Both a missing protocol (never connected, or cleared by StopAsync) and one whose
        // IsAvailable is false count as stopped.
        if (myEtwCollectorProtocol == null || !myEtwCollectorProtocol.IsAvailable.Value)
        {
          if (failIfCollectorStopped)
            throw new ApplicationException("DpaEtwController already stopped");

          ourLogger.Warn("DpaEtwController is already stopped");
          return null;
        }

        return command();
      }
      catch (CollectorException ex)
      {
        ourLogger.Error($"DpaCollecotor answered error: {ex.ErrorCode} {ex.Message}");
        // Logs are collected from the collector process by its PID so that the error can be
        // inspected afterwards.
        myEtwCollectorHost.TryCollectLogs(myCollectorPid);
        return null;
      }
      catch (Exception)
      {
        myEtwCollectorHost.TryCollectLogs(myCollectorPid);
        throw;
      }
    }

    public Task CreateClrSessionAsync(Lifetime lifetime, IReadonlyProperty<bool> processTerminating, IReadonlyProperty<CollectorSessionStopReason> stopReason,
      CollectorParameters collectorParameters, int targetPid, InterProcessHandle streamingFileHandle, uint? debuggerWorkerPid)
    {
      // Unpacks the inter-process handle into its owner PID and raw handle value for the overload
      // below.
      return
        CreateClrSessionAsync(lifetime, processTerminating, stopReason, collectorParameters, targetPid, streamingFileHandle.OwnerPid, streamingFileHandle.Handle, debuggerWorkerPid);
    }


    public async Task CreateClrSessionAsync(Lifetime lifetime, IReadonlyProperty<bool> processTerminating, IReadonlyProperty<CollectorSessionStopReason> stopReason,
      CollectorParameters collectorParameters, int targetPid, int handleOwnerPid, int handle, uint? debuggerWorkerPid)
    {
      // These settings are only warned about; they are still forwarded to StartCollectingClrAsync
      // below.
      if (!collectorParameters.EventCountersProviders.IsNullOrEmpty())
        ourLogger.Warn("Event counters are not supported in EtwCollectorController currently");
      if (collectorParameters.MetricsProviderInfo != null)
        ourLogger.Warn("Metrics are not supported in EtwCollectorController currently");


      // Event counter providers are reduced to their GUIDs with Guid.Empty dropped, and
      // RefreshInterval is passed both as the counter interval and as the metrics interval.
      var sessionId = await DoCommandAsync(() => myEtwCollectorProtocol.StartCollectingClrAsync(
        collectorParameters.Flags,
        (uint)targetPid,
        (uint)handleOwnerPid,
        (uint)handle,
        collectorParameters.RefreshInterval,
        collectorParameters.EventCountersProviders?
          .Select(x => x.ProviderGuid)
          .Where(x => x != Guid.Empty),
        collectorParameters.MetricsProviderInfo?.MetricsToString(),
        collectorParameters.RefreshInterval,
        collectorParameters.MetricsProviderInfo?.MaxTimeSeries,
        collectorParameters.MetricsProviderInfo?.MaxHistograms,
        debuggerWorkerPid));
      // If the session lifetime is already over, the stop is sent right away.
      // failIfCollectorStopped is false, so stopping on a stopped collector only logs a warning.
      if (lifetime.IsAlive)
        lifetime.OnTermination(() => DoCommandAsync(() => myEtwCollectorProtocol.StopCollectingAsync(sessionId, (uint)stopReason.Value), false).NoAwait());
      else
        DoCommandAsync(() => myEtwCollectorProtocol.StopCollectingAsync(sessionId, (uint)stopReason.Value), false).NoAwait();
    }

    public CollectorControllerMode Mode => CollectorControllerMode.ETW;


    public Task CreateProcessSessionAsync(Lifetime lifetime, SafeFileHandle streamingFileHandle, IReadonlyProperty<CollectorSessionStopReason> stopReason)
    {
      if (streamingFileHandle == null)
        throw new ArgumentNullException(nameof(streamingFileHandle));
      // The current process owns the handle, so its PID is sent together with the raw handle
      // value.
      return CreateProcessSessionAsync(lifetime, Process.GetCurrentProcess().Id, (int)streamingFileHandle.DangerousGetHandle(), stopReason);
    }


    public async Task CreateProcessSessionAsync(Lifetime lifetime, int handleOwnerPid, int handle, IReadonlyProperty<CollectorSessionStopReason> stopReason)
    {
      var sessionId = await DoCommandAsync(() => myEtwCollectorProtocol.StartCollectingProcessesAsync((uint)handleOwnerPid, (uint)handle));
      // Unlike the CLR session, an already-ended lifetime makes this method await the stop before
      // returning.
      if (lifetime.IsAlive)
        lifetime.OnTermination(() => DoCommandAsync(() => myEtwCollectorProtocol.StopCollectingAsync(sessionId, (uint)stopReason.Value), false).NoAwait());
      else
        await DoCommandAsync(() => myEtwCollectorProtocol.StopCollectingAsync(sessionId, (uint)stopReason.Value), false);
    }


    public Task AbortCollectingAsync(int errorCode, int targetPid, int handleOwnerPid, int handle, CollectFlags flags)
    {
      ourLogger.Trace("AbortCollectingAsync");
      // Aborting is allowed to no-op when the collector is stopped.
      return DoCommandAsync(() => myEtwCollectorProtocol.AbortCollectingAsync(
        (uint)errorCode,
        (uint)targetPid,
        (uint)handleOwnerPid,
        (uint)handle,
        flags), false);
    }

    public void CollectCollectorLogs()
    {
      myEtwCollectorHost.TryCollectLogs(myCollectorPid);
    }

    public async Task ConnectAsync()
    {
      // Connect to collector
      try
      {
        ourLogger.Trace("ConnectAsync - before InitializeClrCollectorAsync");

        // Notify collector that controller is connected and receive PID, if not try to initialize EtwCollectorHost
        int collectorPid;
        // A running host is reused synchronously; otherwise the collector is started and awaited.
        // Both paths yield the collector PID that the pipe name depends on.
        if (myEtwCollectorHost.HostIsRunning.Value)
        {
          ourLogger.Trace("EtwCollectorHost already running, connect..");
          collectorPid = myEtwCollectorHost.TryConnectToRunningInstance(myLifetime);
        }
        else
        {
          ourLogger.Trace("EtwCollectorHost NOT running, try to run");
          collectorPid = await myEtwCollectorHost.TryRunCollectorAndConnectAsync(myLifetime);
        }


        ourLogger.Trace($"AsyncEtwCollectorController: attempt to connect to pipe with PID {collectorPid}");

        // Connect to collector controller
        var name = $"{DpaEtwConstants.PipeNamePrefix}{collectorPid}";
        // The pipe name is the shared prefix followed by the collector PID.
        // PipeOptions.Asynchronous lets the protocol use async I/O on it.
        myPipeStream = new NamedPipeClientStream(DpaEtwConstants.PipeServerIpEndpoint, name, PipeDirection.InOut, PipeOptions.Asynchronous);
        try
        {
          // A timeout is rethrown with the endpoint and pipe name in the message.
          myPipeStream.Connect((int)ourCollectorConnectionTimeout.TotalMilliseconds);
        }
        catch (TimeoutException e)
        {
          var paramsInfo = $"endpoint '{DpaEtwConstants.PipeServerIpEndpoint}', pipe '{name}'";
          throw new TimeoutException($"Cannot connect to process monitoring service for ETW events ({paramsInfo})", e);
        }


        // Initialize connection via protocol
        myEtwCollectorProtocolLifetimeDefinition = myLifetime.CreateNested();
        var collectorProtocol = new AsyncEtwCollectorProtocol(myEtwCollectorProtocolLifetimeDefinition.Lifetime, myPipeStream, false);
        ourLogger.Trace("ConnectAsync - before WaitForInitializedAsync");
        // The data receiver is installed before the Ping, so that by the time the handshake
        // completes, incoming data already has a receiver.
        await collectorProtocol
          .LastCommand<Response>(c => c.SetDataReceiver(WrapDataReceiver(myLifetime)))
          .LastCommand(x => x.Ping())
          .ExecuteAsync();

        ourLogger.Trace("ConnectAsync - after WaitForInitializedAsync");
        // The fields are assigned only after the handshake succeeds. Until then DoCommandAsync
        // rejects commands.
        myCollectorPid = collectorPid;
        myEtwCollectorProtocol = collectorProtocol;

        // Start processing events
        myEtwCollectorProtocol.Start().ContinueWith(
          a =>
          {
            // The continuation only logs. It runs whether event processing ends normally or with a
            // fault.
            ourLogger.Verbose("EtwCollectorProtocol processing finished");
          });


        ourLogger.Verbose($"AsyncEtwCollectorController: Connected to collector (PID = {collectorPid})");
      }
      catch (Exception)
      {
        // Any failure during connection triggers a stop, and the original exception is then
        // rethrown to the caller.
        StopAsync().NoAwait();
        throw;
      }
    }

    private Task StopAsync()
    {
      ourLogger.Trace("Stop");
      // The field is cleared before stopping, so concurrent or repeated calls see null and return
      // early with a warning.
      var collector = myEtwCollectorProtocol;
      myEtwCollectorProtocol = null;
      if (collector == null || !collector.IsAvailable.Value)
      {
        ourLogger.Warn("DpaEtwController is already stopped");
        return Task.CompletedTask;
      }

      try
      {
        // The protocol stop is requested first. The nested lifetime is then terminated, logs are
        // collected, and the pipe is disposed.
        var task = collector.StopAsync();
        myIsStopped.Value = true;
        myEtwCollectorProtocolLifetimeDefinition.Terminate();
        myEtwCollectorHost.TryCollectLogs(myCollectorPid);
        myPipeStream?.Dispose();
        myPipeStream = null;

        return task;
      }
      catch (Exception e)
      {
        ourLogger.Error(e);
        // Errors come back as a faulted task because callers run this method fire-and-forget.
        return Task.FromException(e);
      }
    }
  }
}
