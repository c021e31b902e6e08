/*
 * Samples the profiled process's CPU usage and private memory on each timer tick and appends them
 * to the session data container. A process monitor is created lazily on the first tick at which
 * the process lifetime knows a process id, and ticks before that are ignored. CPU readings above
 * 100 are replaced by the last accepted reading. Memory is sampled on every tick except on macOS,
 * where it is taken at most about once per second. Any exception while sampling logs a warning and
 * ends the tick subscription for good.
 */
using System;
using DPA.Core.ControllerScope;
using JetBrains.Common.Util.ProcessMonitor;
using JetBrains.HabitatDetector;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Monitoring.Services.EventHandlers;

public class CpuAndMemoryEventHandler
{
    /// <summary>
    /// Stays null until a process id is available, then is created once and reused.
    /// </summary>
    private ProcessMonitor myProcessMonitor;

    public CpuAndMemoryEventHandler(Lifetime lifetime,
                                    IMonitoringSessionDataContainer dataContainer,
                                    ProcessLifetime processLifetime,
                                    TimerService timer)
    {
        // A child lifetime, so that a sampling failure can stop only this subscription without
        // terminating the outer lifetime.
        var processMonitorLifetime = new LifetimeDefinition(lifetime);
        var previousUsage = 0.0;
        var previousTime = dataContainer.Now;
        timer.Tick.Advise(processMonitorLifetime.Lifetime, _ =>
        {
            if (myProcessMonitor is null)
            {
                if (processLifetime.ProcessId.Value.HasValue)
                {
                    myProcessMonitor = new ProcessMonitor(processLifetime.ProcessId.Value.Value);
                }
            }

            if (myProcessMonitor is null)
                return;
            try
            {
                var cpu = myProcessMonitor.CpuUsage;
                // If the previous accepted reading was 40 and the monitor reports 130, then 40 is
                // recorded again. Because previousUsage starts at 0, an out-of-range first reading
                // records 0.
                if (cpu > 100)
                    cpu = previousUsage;
                else
                    previousUsage = cpu;

                dataContainer.AddValue(MonitoringDataKind.CpuUsage, cpu);

                // On macOS, memory is read only when more than one second has passed since the
                // last memory sample.
                if (PlatformUtil.RuntimePlatform != JetPlatform.MacOsX || dataContainer.Now - previousTime > TimeSpan.FromSeconds(1))
                {
                    dataContainer.AddValue(MonitoringDataKind.MemoryUsage, myProcessMonitor.PrivateMemory);
                    previousTime = dataContainer.Now;
                }
            }
            catch (Exception e)
            {
                Logger.GetLogger<CpuAndMemoryEventHandler>().Warn(e);
                // Disposing the child lifetime unsubscribes from the timer, so no further samples
                // are taken after a failure.
                processMonitorLifetime.Dispose();
            }
        });
    }
}
