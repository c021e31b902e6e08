using DPA.Core.Session;
using JetBrains.Lifetimes;
using DPA.Core.DataCollector.Dal.EventCounters;

namespace DPA.Monitoring.Services.EventHandlers;

public class ExceptionEventHandler
{
    public ExceptionEventHandler(IMonitoringSessionDataContainer sessionDataContainer,
                                 IClrEvents clrEvents,
                                 ClrSessionTickCalculator sessionTickCalculator,
                                 Lifetime lifetime)
    {
        clrEvents.OnSumEventCounter.AdviseWithTimestamp(lifetime, counter =>
        {
            // Only the System.Runtime exception-count counter produces a marker. Each sample
            // with a positive value becomes a zero-length event at its timestamp.
            if (counter.Event is { Name: "exception-count", ProviderName: "System.Runtime", Increment: > 0 })
                sessionDataContainer.AddEvent(MonitoringDataKind.Exception, sessionTickCalculator.ToDateTime(counter.Timestamp), sessionTickCalculator.ToDateTime(counter.Timestamp));
        });
    }
}
