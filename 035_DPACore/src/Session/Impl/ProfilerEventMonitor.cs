/*
 * Watches a named, per-process event to learn whether profiling analysis should be turned off in
 * this process, and lets another process raise that event. The constructor tries to create the
 * event itself. If the event already existed, that counts as a disable request at once; otherwise
 * a task waits for the event and raises the flag when it completes normally. Signal is the sending
 * side: it sets the event only if someone is already monitoring it. Windows uses a native
 * EventWaitHandle, while other platforms poll a UnixEventWaitHandle every 500 ms. Each monitoring
 * handle is closed when the monitor's lifetime ends.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DPA.Core.Processing.Impl;
using DPA.Core.Util;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Threading;
using JetBrains.Util;
using JetBrains.Util.Logging;
using JetBrains.Util.Threading;
using LogLevel = JetBrains.Util.LogLevel;

namespace DPA.Core.Session.Impl
{
  [UsedImplicitly]
  public class ProfilerEventMonitor : IProfilerEventMonitor
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<ProfilerEventMonitor>();

    /// <summary>
    /// Only ever assigned true and never reset, so once a disable request is seen it stays visible
    /// to every subscriber.
    /// </summary>
    private readonly ViewableProperty<bool> myIsDpaDisableRequested = new();

    public ProfilerEventMonitor(Lifetime lifetime, int processId)
    {
      var eventName = DpaModeDetector.GetDpaDisableEventName(processId);

      // A nested lifetime, so the monitoring task and its handle end when the caller's lifetime
      // ends.
      var lifetimeDefinition = Lifetime.Define(lifetime, "JBDpa event");

      // False means the named event already existed, which is treated as a disable request made
      // before monitoring started.
      if (!ProfilerEvent.TryCreateMonitoringTask(eventName, lifetimeDefinition.Lifetime, out var task))
      {
        ourLogger.Info("Dpa disabled: {0}", eventName);
        myIsDpaDisableRequested.Value = true;
        return;
      }

      ourLogger.Verbose("Dpa enabled: {0}", eventName);
      // A canceled task means the lifetime ended, and a faulted one is ignored; only normal
      // completion, meaning the event fired, raises the flag.
      task.ContinueWith(t =>
      {
        if (!t.IsCanceled && !t.IsFaulted)
        {
          ourLogger.Info("Dpa disable requested: {0}", eventName);
          myIsDpaDisableRequested.Value = true;
        }
      });
    }

    /// <summary>
    /// Returns false when disable was already requested during construction or construction threw.
    /// Otherwise the returned property is the disable flag itself, so its value turns true when
    /// disable is requested later.
    /// </summary>
    public static bool TryGetProfilerAttachedEvent(Lifetime lifetime, int processId, ILogger logger,
      out IReadonlyProperty<bool>? isProfilerAttached)
    {
      try
      {
        var profilerEventMonitor = new ProfilerEventMonitor(lifetime, processId);
        if (profilerEventMonitor.IsDpaDisableRequested.Maybe.ValueOrDefault)
        {
          logger.Verbose("Disabled by disable monitor");
          isProfilerAttached = null;
          return false;
        }

        isProfilerAttached = profilerEventMonitor.IsDpaDisableRequested;
        return true;
      }
      catch (Exception e)
      {
        logger.Warn(e, "Can't initialize ProfilerEventMonitor");
        isProfilerAttached = null;
        return false;
      }
    }

    public IReadonlyProperty<bool> IsDpaDisableRequested => myIsDpaDisableRequested;

    public static class ProfilerEvent
    {
      /// <summary>
      /// Returns true only if the event already existed and was set. If this call created the
      /// event, no monitor was listening, so the new handle is disposed unset and false is
      /// returned.
      /// </summary>
      public static bool Signal(string name)
      {
        if (PlatformUtil.IsRunningUnderWindows)
        {
          ourLogger.Verbose("Creating event with name: {0}", name);
          using var @event = new EventWaitHandle(false, EventResetMode.ManualReset, name, out var createdNew);
          if (!createdNew)
          {
            ourLogger.Info($"Signal event with name: {name}");
            @event.Set();
          }

          return !createdNew;
        }
        else
        {
          using var unixEventWaitHandle =
            UnixEventWaitHandle.Create(false, EventResetMode.ManualReset, name, out var createdNew);
          if (!createdNew)
          {
            ourLogger.Info($"Signal event with name: {name}");
            unixEventWaitHandle.Set();
          }

          return !createdNew;
        }
      }

      public static bool TryCreateMonitoringTask(string name, Lifetime lifetime, out Task? task)
      {
        if (!PlatformUtil.IsRunningUnderWindows)
          return TryCreateLinuxMonitoringTask(name, lifetime, out task);
        return TryCreateWindowsMonitoringTask(name, lifetime, out task);
      }

      private static bool TryCreateWindowsMonitoringTask(string name, Lifetime lifetime, out Task? task)
      {
        ourLogger.Verbose("Creating event with name: {0}", name);

        // When the event is newly created, the handle is not disposed here; closing it is left to
        // lifetime termination.
        var profilingEvent = new EventWaitHandle(false, EventResetMode.ManualReset, name, out var createdNew);
        if (!createdNew)
        {
          ourLogger.Info("Event with name: {0} already exist", name);
          profilingEvent.Close();
          task = null;
          return false;
        }

        // The task is given the lifetime's cancellation token so it ends as canceled when the
        // lifetime terminates.
        task = profilingEvent.ToTask(cancellationToken: lifetime.ToCancellationToken());
        lifetime.OnTermination(profilingEvent.Close);
        return true;
      }

      private static bool TryCreateLinuxMonitoringTask(string name, Lifetime lifetime, out Task task)
      {
        ourLogger.Verbose("Creating event with name: {0}", name);
        var unixEventWaitHandle = UnixEventWaitHandle.Create(false, EventResetMode.ManualReset, name, out var createdNew);
        if (!createdNew)
        {
          ourLogger.Info("Event with name: {0} already exist", name);
          unixEventWaitHandle.Close();
          // Uses null! only to satisfy the non-nullable out parameter; the caller reads the task
          // only when true is returned.
          task = null!;
          return false;
        }

        task = ToTask(lifetime, unixEventWaitHandle, name);
        lifetime.OnTermination(unixEventWaitHandle.Close);
        return true;
      }

      private static async Task ToTask(Lifetime lifetime, UnixEventWaitHandle unixEventWaitHandle, string name)
      {
        while (true)
        {
          // Polling interval is 500 ms. Task.Delay throws on cancellation, which ends the task as
          // canceled, and the constructor's continuation ignores that.
          await Task.Delay(TimeSpan.FromMilliseconds(500), lifetime.ToCancellationToken()).ConfigureAwait(false);
          ourLogger.Verbose("Check event, name: {0}", name);

          // Holding the cookie keeps the lifetime from terminating during the check, so
          // OnTermination cannot close the handle while WaitOne runs.
          using (var cookie = lifetime.UsingExecuteIfAlive())
          {
            if (!cookie.Succeed)
              break;

            // A zero timeout makes this a non-blocking test; manual reset keeps the event set, so
            // a signal between polls is not lost.
            if (unixEventWaitHandle.WaitOne(0))
            {
              ourLogger.Verbose("Event is set, name: {0}", name);
              break;
            }
          }

          if (!lifetime.IsAlive)
            break;
        }

        unixEventWaitHandle.Close();
      }
    }
  }
}
