/*
 * Connects a debugger session to DPA data collection when the worker runs in DPA mode. Start does
 * nothing for remote debugging. Otherwise it creates a collector controller and subscribes to
 * session events. TargetReady records the debuggee pid. Unless only plain sampling is requested,
 * it also runs several checks and then opens a CLR collection session under a child lifetime. The
 * handlers share the captured pid, flags and the processTerminating and stopReason properties.
 * When the Sampling flag is set, stop, exception, breakpoint and resume events are also reported
 * with the pid and a timestamp.
 */
namespace JetBrains.DPA.DebugInjector
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Linq;
  using System.Threading.Tasks;
  using global::DPA.Core.DataCollector;
  using global::DPA.Core.Processing;
  using global::DPA.Core.Processing.Impl;
  using global::DPA.Core.Session;
  using global::DPA.Core.Session.Impl;
  using Autofac;
  using JetBrains.Annotations;
  using JetBrains.Application.Threading.Tasks;
  using JetBrains.Collections.Viewable;
  using JetBrains.Debugger.Worker;
  using JetBrains.Lifetimes;
  using JetBrains.Util;
  using JetBrains.Util.Diagnostics;
  using JetBrains.Util.Interop;
  using Mono.Debugging.Autofac;
  using Mono.Debugging.Client;
  using Mono.Debugging.Client.Events;
  using Mono.Debugging.Win32;

  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class DpaDebugInjector : IStartable
  {
    [NotNull] private Lifetime Lifetime { get; }
    [NotNull] private IDebuggerSession Session { get; }
    [NotNull] private DebuggerWorkerOptions Options { get; }
    [NotNull] private ILogger Logger { get; }

    /// <summary>
    /// The options are cast to DebuggerWorkerOptions, so any other IDebuggerWorkerOptions
    /// implementation throws InvalidCastException here.
    /// </summary>
    public DpaDebugInjector([NotNull] Lifetime lifetime, [NotNull] IDebuggerSession session, [NotNull, RequiredProperty("DpaMode", "True"), UnclearPredicate] IDebuggerWorkerOptions options, [NotNull] ILogger logger)
    {
      Lifetime = lifetime;
      Session = session;
      Options = (DebuggerWorkerOptions)options;
      Logger = logger;
    }

    public void Start()
    {
      using (PerfStatCookie.MeasureScope("DpaDebugInjector.Start"))
      {
        Logger.Verbose("DPA DebugInjector ctor");

        // With remote debugging no controller is created and no session handler is subscribed.
        if (Options.RemoteDebug)
        {
          return;
        }

        // The worker's collector mode maps to the controller mode, Standalone to EventPipe and
        // JetBrainsSessionService to ETW; any other value throws inside the Catch lambda.
        var controller = Logger.Catch(() => CollectorControllerUtil.CreateCollectorController(Lifetime,
          Options.DpaCollectorMode switch
          {
            DebuggerWorkerOptions.CollectorControllerMode.Standalone => CollectorControllerMode.EventPipe,
            DebuggerWorkerOptions.CollectorControllerMode.JetBrainsSessionService => CollectorControllerMode.ETW,
            _ => throw new ArgumentOutOfRangeException(nameof(Options.DpaCollectorMode), Options.DpaCollectorMode, null)
          }, 10000, null));

        // Without a controller no session event is subscribed, so the component stays inactive.
        if (controller == null)
        {
          Logger.Warn("Can't create {0}", nameof(ICollectorController));
          return;
        }

        // These two properties are handed to every CLR session created below: processTerminating
        // turns true on TargetExited, and stopReason is set before a session lifetime is
        // terminated so the controller can see why it stopped.
        var processTerminating = new ViewableProperty<bool>();
        var stopReason = new ViewableProperty<CollectorSessionStopReason>(CollectorSessionStopReason.Unknown);

        Session.TargetExited += (_, _) => { processTerminating.Value = true; };

        // Captured by every handler below and null until TargetReady fires, so break and continue
        // events before that are skipped.
        long? pid = null;
        var flags = (CollectFlags)Options.DpaFlags;
        // Plain sampling with no counters and no metrics only records the pid, and no CLR session
        // is created for it.
        if (flags == CollectFlags.Sampling && string.IsNullOrEmpty(Options.DpaCounters) && string.IsNullOrEmpty(Options.DpaMetrics))
        {
          Session.TargetReady += (c, w) =>
          {
            Logger.Info("The process has been started via debugger for debugger montioring.");
            pid = Session.GetProcessInfo()!.Id;
          };
        }
        else
        {
          Session.TargetReady += (_, _) =>
          {
            Logger.Info($"The process has been started via debugger (IsAttach: {Session.AttachedToProcess}), attaching DPA profiler.");

            pid = Session.GetProcessInfo()!.Id;
            // A zero backend pid or streaming handle means there is no receiver, so the handler
            // logs a warning and returns before creating a session.
            if (Options.DpaBackendPid == 0)
            {
              Logger.Warn("No backend Pid for DPA session");
              return;
            }

            if (Options.DpaHandle == 0)
            {
              Logger.Warn("No streaming handle for DPA session");
              return;
            }

            // Each TargetReady gets its own lifetime nested in the component's lifetime;
            // terminating it ends that collection session, its monitors and the detach task
            // continuation.
            var etwSessionLifetimeDefinition = Lifetime.Define(Lifetime, $"{controller.Mode} SessionLifetime");
            var etwSessionLifetime = etwSessionLifetimeDefinition.Lifetime;

            if (!pid.HasValue)
            {
              Logger.Warn("No pid for debuggee process");
              return;
            }

            Logger.Catch(() =>
            {
              // With CollectDebugger and no counters or metrics, a sampling-only session starts
              // and the checks below are skipped.
              if (flags == CollectFlags.Sampling || flags == CollectFlags.CollectDebugger)
              {
                if (string.IsNullOrEmpty(Options.DpaCounters) &&
                    string.IsNullOrEmpty(Options.DpaMetrics))
                {
                  controller.CreateClrSession(etwSessionLifetime,
                    processTerminating, stopReason,
                    new CollectorParameters(CollectFlags.Sampling, null, null, null),
                    (int)pid.Value, Options.DpaBackendPid, Options.DpaHandle,
                    (uint)Process.GetCurrentProcess().Id);
                  Logger.Verbose("DPA profiler attached for debugger monitoring");
                  return;
                }
              }

              // When attached to an existing process or in ETW mode, DpaIgnoreProfiling is added
              // to the captured flags, which the later Sampling check does not see because it has
              // already run.
              if (Session.AttachedToProcess || (controller.Mode == CollectorControllerMode.ETW))
              {
                flags |= CollectFlags.DpaIgnoreProfiling;
              }

              Logger.Verbose("Process pid {2:N0}, MMS Handle {0:N0}, backend pid {1:N0}, flags {3}.",
                Options.DpaHandle, Options.DpaBackendPid, pid, flags);

              var targetEnvVars = new Dictionary<string, string>();
              try
              {
                // Reading the environment throws if the process is gone. A duplicate key also
                // makes Add throw. Either case is caught and the collection is aborted with
                // CantGetEnvironmentVariables.
                var vars = EnvironmentVariablesHelper.GetEnvironmentVariables(Process.GetProcessById((int)pid.Value));
                foreach (DictionaryEntry variable in vars)
                {
                  targetEnvVars.Add(variable.Key.ToString(), variable.Value?.ToString() ?? string.Empty);
                }
              }
              catch (Exception e)
              {
                Logger.Warn(e, ExceptionOrigin.UserCode, "Can't get debugging process info");

                controller.AbortCollecting((int)CollectorSessionStopReason.CantGetEnvironmentVariables, (int)pid.Value, Options.DpaBackendPid, Options.DpaHandle, flags);
                return;
              }

              var dpaAppliedMode = DpaModeDetector.GetAppliedMode(targetEnvVars);
              Logger.Verbose($"{nameof(dpaAppliedMode)} {dpaAppliedMode}");

              // The mode detector decides from the target's environment variables. Disabled means
              // the process is already being profiled, so collecting is aborted with
              // ProcessUnderProfiling.
              if (dpaAppliedMode == DpaAppliedMode.Disabled)
              {
                Logger.Info($"Process profiling environment variable found, don't start {controller.Mode} session");

                controller.AbortCollecting((int)CollectorSessionStopReason.ProcessUnderProfiling, (int)pid.Value, Options.DpaBackendPid,
                  Options.DpaHandle, flags);
                return;
              }

              if (!Options.DpaIgnoreProfiling && dpaAppliedMode == DpaAppliedMode.EnabledAwaitProfiler)
              {
                // The monitor lives as long as the session lifetime, and KeepAlive keeps it from
                // being collected while the lifetime is alive.
                var monitor = new ProfilerEventMonitor(etwSessionLifetime, (int)pid.Value);
                etwSessionLifetime.KeepAlive(monitor);

                // A disable request that is already known aborts before any session is created. A
                // later request is handled by OnDpaDisabled.
                if (monitor.IsDpaDisableRequested.Maybe.ValueOrDefault)
                {
                  Logger.Info($"Process profiling event found, don't start {controller.Mode} session");
                  controller.AbortCollecting((int)CollectorSessionStopReason.Profiler, (int)pid.Value, Options.DpaBackendPid,
                    Options.DpaHandle, flags);
                  return;
                }

                void OnDpaDisabled(bool _)
                {
                  Logger.Info($"Profiler attached, stop {controller.Mode} session");
                  stopReason.Value = CollectorSessionStopReason.DpaDisabledForProcess;
                  etwSessionLifetimeDefinition.Terminate();
                }
                // AdviseOnce runs OnDpaDisabled at most once. It sets the stop reason before
                // terminating so the session stops with DpaDisabledForProcess.
                monitor.IsDpaDisableRequested.AdviseOnce(etwSessionLifetime, OnDpaDisabled);
              }

              if (Options.DetachEventName != null)
              {
                Logger.Verbose($"DetachEventName: {Options.DetachEventName}");
                // If no monitoring task can be created, the handler logs and returns without
                // creating a collection session.
                if (!ProfilerEventMonitor.ProfilerEvent.TryCreateMonitoringTask(Options.DetachEventName, etwSessionLifetime, out var task))
                {
                  Logger.Info("Detach event is active");
                  return;
                }

                void Continuation(Task task)
                {
                  if (task.IsCompletedSuccessfully)
                  {
                    Logger.Info($"Detach event actived");
                    stopReason.Value = CollectorSessionStopReason.DpaDisabledForProcess;
                    etwSessionLifetimeDefinition.Terminate();
                  }
                }
                // The continuation is cancelled with the session lifetime. Only a successfully
                // completed detach task stops the session; a faulted or cancelled task leaves it
                // running.
                task.ContinueWith(Continuation, etwSessionLifetime.ToCancellationToken());
              }

              // Empty metrics or counters give null providers. Counters are split on commas and
              // parsed one by one, so "a,b" yields two CountersProviderInfo entries.
              var parameters = new CollectorParameters(flags, Options.DpaRefreshInterval,
                string.IsNullOrEmpty(Options.DpaMetrics) 
                                ? null 
                : new MetricsProviderInfo(MetricsProviderInfo.Parse(Options.DpaMetrics), Options.DpaMaxTimeSeries, Options.MaxHistograms),
                string.IsNullOrEmpty(Options.DpaCounters) 
                                ? null 
                : Options.DpaCounters.Split(',').Select(CountersProviderInfo.Parse).ToArray());
                
              controller.CreateClrSession(etwSessionLifetime, processTerminating, stopReason,
                parameters, (int)pid.Value, Options.DpaBackendPid, Options.DpaHandle,
                (uint)Process.GetCurrentProcess().Id);
              Logger.Verbose("DPA profiler attached");
            });
          };
        }

        // HasFlag is true for any flag value that contains the Sampling bit, including
        // combinations with other flags.
        if (flags.HasFlag(CollectFlags.Sampling))
        {
          Session.TargetStopped += (c, w) =>
          {
            Logger.Info("DPA DebugInjector TargetStopped.");

            if (pid != null)
            {
              // The pid and the local tick count are cast unchecked to the event's unsigned types.
              DebuggerWorkerEventSource.Instance.DebuggerBreak(unchecked((uint)pid.Value), unchecked((ulong)DateTime.Now.Ticks));
            }
          };
          Session.TargetExceptionThrown += (c, w) =>
          {
            Logger.Info("DPA DebugInjector TargetExceptionThrown.");

            if (pid != null)
            {
              DebuggerWorkerEventSource.Instance.DebuggerBreak(unchecked((uint)pid.Value), unchecked((ulong)DateTime.Now.Ticks));
            }
          };
          Session.TargetHitBreakpoint += (c, w) =>
          {
            Logger.Info("DPA DebugInjector TargetHitBreakpoint.");

            if (pid != null)
            {
              DebuggerWorkerEventSource.Instance.DebuggerBreak(unchecked((uint)pid.Value), unchecked((ulong)DateTime.Now.Ticks));
            }
          };
          // Resuming the target is reported as a continue event, which pairs with the break events
          // above.
          Session.BeforeTargetStart += (c, w) =>
          {
            Logger.Info("DPA DebugInjector BeforeTargetStart.");

            if (pid != null)
            {
              DebuggerWorkerEventSource.Instance.DebuggerContinue(unchecked((uint)pid.Value), unchecked((ulong)DateTime.Now.Ticks));
            }
          };
        }

        // The log entry marks when the component's lifetime ends, which also ends every nested
        // session lifetime.
        Lifetime.OnTermination(() => Logger.Verbose("DPA DebugInjector terminating."));
      }
    }
  }
}
