/*
 * Starts an ETW collector process through a host, connects to it over a named pipe and sends it
 * session commands. The controller's constructor runs the collector, connects, performs a
 * handshake that returns the collector's pid, and starts a background read loop; Stop is
 * registered on lifetime termination. Every command passes through DoCommand, which serializes
 * callers on one lock and asks the host to collect collector logs on failure. Sessions are tied to
 * lifetimes: the start command runs when the bracket opens and a stop command with the current
 * stop reason runs when it closes. The provider creates an async controller for each non-null host
 * and publishes it while it reports availability.
 */
using System;
using System.Diagnostics;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Util.Tasks;
using JetBrains.Diagnostics;
using JetBrains.Diagnostics.StringInterpolation;
using JetBrains.Lifetimes;
using JetBrains.Threading;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Microsoft.Win32.SafeHandles;
using DPA.Core.Assembler;
using DPA.Core.Processing;

namespace DPA.Core.DataCollector.Etw
{
  public class EtwCollectorController : ICollectorController
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<EtwCollectorController>();
    /// <summary>
    /// Passed to ConnectAsync as the connect timeout; the surrounding Wait in Start is separately
    /// capped at 10 seconds.
    /// </summary>
    private static readonly TimeSpan ourCollectorConnectionTimeout = TimeSpan.FromSeconds(5);
    /// <summary>
    /// Longest wait for the protocol lock in DoCommand and Stop; in DoCommand, exceeding it marks
    /// the protocol broken.
    /// </summary>
    private static readonly TimeSpan ourCollectorCommandTimeout = TimeSpan.FromSeconds(30);

    private readonly Lifetime myLifetime;
    private readonly IEtwCollectorHost myEtwCollectorHost;
    private readonly object myProtocolLock = new object();

    private NamedPipeClientStream myPipeStream;
    private AsyncEtwCollectorProtocol myEtwCollectorProtocol;
    private int myCollectorPid;
    /// <summary>
    /// Set when a command cannot get the lock in time and never cleared here, so every later
    /// DoCommand that does get the lock throws.
    /// </summary>
    private volatile bool myIsProtocolBroken;

    public JetBrains.DataFlow.IProperty<bool> IsAvailable { get; }

    /// <summary>
    /// Start runs synchronously and must assign myEtwCollectorProtocol before IsAvailable is read;
    /// if Start throws, Stop is never registered on the lifetime.
    /// </summary>
    public EtwCollectorController(Lifetime lifetime, IEtwCollectorHost etwCollectorHost, int timeout = 60000)
    {
      myLifetime = lifetime;
      myEtwCollectorHost = etwCollectorHost;

      Start(etwCollectorHost, lifetime.ToCancellationToken(), timeout);
      IsAvailable = myEtwCollectorProtocol.IsAvailable;

      lifetime.OnTermination(Stop);
    }

    /// <summary>
    /// Checks run in order: lock, availability, broken flag. Stop and abort commands pass false so
    /// that a late call after the collector ended only logs a warning.
    /// </summary>
    private void DoCommand(Action command, bool failIfCollectorStopped = true)
    {
      var isLocked = false;
      try
      {
        if (!Monitor.TryEnter(myProtocolLock, ourCollectorCommandTimeout))
        {
          myIsProtocolBroken = true;
          throw new ApplicationException($"DpaCollecotor protocol broken");
        }

        isLocked = true;

        if (myEtwCollectorProtocol == null || !myEtwCollectorProtocol.IsAvailable.Value)
        {
          if (failIfCollectorStopped)
            throw new ApplicationException($"DpaEtwController already stopped");

          ourLogger.Warn($"DpaEtwController is already stopped");
          return;
        }

        if (myIsProtocolBroken)
          throw new ApplicationException("DpaCollecotor protocol was broken");

        command();
      }
      catch (CollectorException e)
      {
        // A collector-side error is logged and swallowed, so the caller continues; in TrySession
        // the session id then stays null and no stop is sent.
        ourLogger.Error($"DpaCollecotor answered error: {e.ErrorCode} {e.Message}");
        myEtwCollectorHost.TryCollectLogs(myCollectorPid);
      }
      catch (Exception)
      {
        // Any other failure, including the lock-timeout and stopped exceptions thrown above, is
        // rethrown after logs are requested.
        myEtwCollectorHost.TryCollectLogs(myCollectorPid);
        throw;
      }
      finally
      {
        // Monitor.Exit is only valid if TryEnter succeeded, hence the flag.
        if (isLocked)
          Monitor.Exit(myProtocolLock);
      }
    }

    public void CreateClrSession(Lifetime lifetime, IReadonlyProperty<bool> processTerminating,
                                 IReadonlyProperty<CollectorSessionStopReason> stopReason,
                                 CollectorParameters collectorParameters, int targetPid,
                                 InterProcessHandle streamingFileHandle, uint? debuggerWorkerPid)
    {
      CreateClrSession(
        lifetime, processTerminating, stopReason, collectorParameters, targetPid, streamingFileHandle.OwnerPid,
        streamingFileHandle.Handle, debuggerWorkerPid);
    }

    public void CreateClrSession(Lifetime lifetime, IReadonlyProperty<bool> processTerminating,
                                 IReadonlyProperty<CollectorSessionStopReason> stopReason,
                                 CollectorParameters collectorParameters, int targetPid,
                                 int handleOwnerPid, int handle, uint? debuggerWorkerPid)
    {
      TrySession(lifetime, "CreateClrSession",
        () =>
        {
          // Event counter providers with an empty GUID are dropped; when there are no providers or
          // metrics info, null is passed for those arguments.
          var task = myEtwCollectorProtocol.StartCollectingClrAsync(
            collectorParameters.Flags, (uint) targetPid, (uint) handleOwnerPid, (uint) handle,
            collectorParameters.RefreshInterval,
            collectorParameters.EventCountersProviders?.Select(x => x.ProviderGuid).Where(x => x != Guid.Empty),
            collectorParameters.MetricsProviderInfo?.MetricsToString(),
            collectorParameters.RefreshInterval,
            collectorParameters.MetricsProviderInfo?.MaxTimeSeries,
            collectorParameters.MetricsProviderInfo?.MaxHistograms,
            debuggerWorkerPid);
          JetDispatcher.Run(task, TimeSpan.FromSeconds(10), true);
          // Result blocks until the task completes and rethrows a fault wrapped in
          // AggregateException, which is not a CollectorException.
          return task.Result;
        }, stopReason);
    }

    public CollectorControllerMode Mode => CollectorControllerMode.ETW;

    public void CreateProcessSession(Lifetime lifetime, SafeFileHandle streamingFileHandle,
                                     IReadonlyProperty<CollectorSessionStopReason> stopReason)
    {
      if (streamingFileHandle == null)
        throw new ArgumentNullException(nameof(streamingFileHandle));

      // The current process is reported as the handle owner, together with its raw handle value.
      CreateProcessSession(
        lifetime, Process.GetCurrentProcess().Id, (int) streamingFileHandle.DangerousGetHandle(), stopReason);
    }

    public void CreateProcessSession(Lifetime lifetime, int handleOwnerPid, int handle, IReadonlyProperty<CollectorSessionStopReason> stopReason)
    {
      TrySessionAsync(lifetime, "ProcessSession",
        () => myEtwCollectorProtocol.StartCollectingProcessesAsync((uint) handleOwnerPid, (uint) handle),
        stopReason);
    }

    /// <summary>
    /// The start task is created under the lock but not awaited there; at lifetime end, a stop is
    /// sent only if that task succeeded, using its session id.
    /// </summary>
    private void TrySessionAsync(Lifetime lifetime, string name, Func<Task<uint>> command,
                                 IReadonlyProperty<CollectorSessionStopReason> stopReason)
    {
      Task<uint> sessionTask = null;

      lifetime.Bracket(() =>
      {
        ourLogger.Verbose($"Start {name}");
        DoCommand(() => sessionTask = command());
      }, () =>
      {
        // ExecuteSynchronously lets an already finished task run the stop on the terminating
        // thread.
        sessionTask.ContinueWith(task =>
        {
          if (task.IsSucceededEx())
          {
            ourLogger.Verbose($"Stop {name}");
            // The stop reason is read when the lifetime ends, not at start; its enum value is
            // passed through int to uint, so 2 becomes 2u.
            DoCommand(() => myEtwCollectorProtocol.StopCollectingAsync(task.Result, (uint) (int) stopReason.Value).NoAwait(), false);
          }
        }, TaskContinuationOptions.ExecuteSynchronously);
      });
    }

    /// <summary>
    /// Synchronous variant: sessionId remains null when the start was swallowed or the collector
    /// was stopped, which skips the stop.
    /// </summary>
    private void TrySession(Lifetime lifetime, string name, Func<uint> command, IReadonlyProperty<CollectorSessionStopReason> stopReason)
    {
      uint? sessionId = null;

      lifetime.Bracket(() =>
      {
        ourLogger.Verbose($"Start {name}");
        DoCommand(() => sessionId = command());
      }, () =>
      {
        if (sessionId != null)
        {
          ourLogger.Verbose($"Stop {name}");
          DoCommand(() => myEtwCollectorProtocol.StopCollectingAsync(sessionId.Value, (uint) (int) stopReason.Value).NoAwait(), false);
        }
      });
    }

    public void AbortCollecting(int errorCode, int targetPid, int handleOwnerPid, int handle, CollectFlags flags)
    {
      ourLogger.Trace($"AbortCollecting");
      // Fire-and-forget abort; a stopped collector only produces a warning.
      DoCommand(() =>
        myEtwCollectorProtocol.AbortCollectingAsync((uint) errorCode, (uint) targetPid, (uint) handleOwnerPid,
          (uint) handle, flags).NoAwait(), false);
    }

    public void CollectCollectorLogs()
    {
      myEtwCollectorHost.TryCollectLogs(myCollectorPid);
    }

    private void Start(IEtwCollectorHost etwCollectorHost, CancellationToken cancellationToken, int timeout)
    {
      ourLogger.Verbose("Starting collector");

      // The host launches the collector and returns the pipe name to connect to.
      var pipeName = etwCollectorHost.RunCollector(timeout);
      ourLogger.Verbose("Connecting to {0}", pipeName);
      myPipeStream = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
      myPipeStream.ConnectAsync((int) ourCollectorConnectionTimeout.TotalMilliseconds, cancellationToken).Wait(10000, cancellationToken);
      myEtwCollectorProtocol = new AsyncEtwCollectorProtocol(myLifetime, myPipeStream);

      try
      {
        // The handshake result is the collector pid later passed to TryCollectLogs.
        var task = myEtwCollectorProtocol.HandshakeAsync();
        if (!JetDispatcher.Run(task, TimeSpan.FromSeconds(10), false))
          throw new ApplicationException("Hanshake task wait timeout");

        myCollectorPid = task.Result;

        // Reading starts only after the handshake; the continuation only logs the end of
        // processing.
        myEtwCollectorProtocol.StartReadAsync().ContinueWith(_ =>
        {
          ourLogger.Verbose($"EtwCollectorProtocol processing finished");
        }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, SynchronousScheduler.Instance).NoAwait();
      }
      catch (Exception)
      {
        // The collector pid is not known yet at this point, so null is passed.
        etwCollectorHost.TryCollectLogs(null);
        throw;
      }

      ourLogger.Verbose("Started");
    }

    private void Stop()
    {
      ourLogger.Trace("Stop");
      var isLocked = false;

      // Stop goes ahead even without the lock, so a hung command cannot block shutdown.
      if (!Monitor.TryEnter(myProtocolLock, ourCollectorCommandTimeout))
      {
        ourLogger.Error("DpaCollecotor protocol broken");
      }
      else
      {
        isLocked = true;
      }

      try
      {
        var controller = myEtwCollectorProtocol;
        // Cleared first so any later DoCommand sees null and treats the collector as stopped.
        myEtwCollectorProtocol = null;

        if (controller == null || !controller.IsAvailable.Value)
        {
          ourLogger.Warn("DpaEtwController is already stopped");
          return;
        }

        try
        {
          // StopAsync is not awaited; the catch only sees exceptions thrown synchronously.
          controller.StopAsync().NoAwait();
        }
        catch (Exception e)
        {
          ourLogger.Error(e);
        }

        // Reached only if the collector was still available; the early return above leaves the
        // pipe undisposed.
        myPipeStream?.Dispose();
        myPipeStream = null;
      }
      finally
      {
        if (isLocked)
          Monitor.Exit(myProtocolLock);
      }
    }
  }

  public class EtwCollectorControllerProvider : ICollectorControllerProvider
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<EtwCollectorControllerProvider>();
    private readonly ViewableProperty<IAsyncCollectorController> myCollectorController = new ViewableProperty<IAsyncCollectorController>(null);
    public IReadonlyProperty<IAsyncCollectorController> CollectorController => myCollectorController;

    public EtwCollectorControllerProvider([NotNull] IEtwHostController etwHostController, Lifetime lifetime)
    {
      var combinedLifetimeDefinition = Lifetime.Define(lifetime, "EtwCollectorControllerProvider");
      // For each non-null host a nested lifetime is opened, ending when the host value changes or
      // the outer lifetime ends.
      etwHostController.Host.ViewNotNull(combinedLifetimeDefinition.Lifetime, (combinedLifetime, host) =>
      {
        // Construction failures are logged as warnings, leaving no controller published.
        LogEx.CatchWarn(ourLogger, () =>
        {
          var controllerLifetimeDefinition =
            Lifetime.Define(combinedLifetime, "EtwCollectorController");

          var controller = new AsyncEtwCollectorController(controllerLifetimeDefinition.Lifetime, host);
          // Unpublishes the controller when its host goes away.
          combinedLifetime.OnTermination(() => myCollectorController.Value = null);

          controller.IsAvailable.Change.Advise_NoAcknowledgement(combinedLifetime, args =>
          {
            if (args.New)
            {
              myCollectorController.Value = controller;
            }
            else
            {
              // On loss of availability, unpublish, terminate the controller's lifetime, and let
              // the host controller refresh its running state.
              myCollectorController.Value = null;
              controllerLifetimeDefinition.Terminate();
              etwHostController.UpdateIsRunning();
            }
          });
        });
      });
    }
  }

  internal class NoHostException : Exception
  {
    public NoHostException(Exception innerException = null) : base("Elevation Host Controller was stopped", innerException)
    {
    }
  }
}
