/*
 * Turns CLR event-counter samples into session counters. The constructor subscribes one handler
 * for mean counters and one for sum counters, both bound to the given lifetime. Each handler logs
 * the raw sample and drops it when it has no name or the configuration disables its provider and
 * name pair. Otherwise it rounds the value to two decimals, builds a counter whose category is the
 * provider name, and stores it in the session data container.
 */
using System;
using DPA.Core.Session;
using DPA.Monitoring.Counters;
using JetBrains.Annotations;
using JetBrains.Diagnostics.StringInterpolation;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;
using DPA.Core.DataCollector.Dal.EventCounters;

namespace DPA.Monitoring.Services.EventHandlers;

public sealed class CounterEventHandler
{
    private static readonly ILogger ourLogger = Logger.GetLogger<CounterEventHandler>();
    private readonly CounterProducerConfiguration myConfig;
    private readonly IMonitoringSessionDataContainer mySessionDataContainer;

    public CounterEventHandler(IMonitoringSessionDataContainer sessionDataContainer, IClrEvents source, CounterProducerConfiguration config, Lifetime lifetime)
    {
        myConfig = config;
        mySessionDataContainer = sessionDataContainer;
        // The subscriptions end when the lifetime terminates, so nothing here unsubscribes
        // explicitly.
        source.OnMeanEventCounter.Advise(lifetime, OnMeanEventCounter);
        source.OnSumEventCounter.Advise(lifetime, OnSumEventCounter);
    }

    private const string EventName = "EventCounters";

    private void OnMeanEventCounter(MeanEventCounter meanEventCounter)
    {
        ourLogger.Trace($"{EventName}: {meanEventCounter}");
        if (meanEventCounter.Name is null || !myConfig.IsCounterEnabled(meanEventCounter.ProviderName, meanEventCounter.Name))
        {
            ourLogger.Trace("Filtered");
            return;
        }

        // The displayed name and units are used here, not the internal name, and the value is the
        // sample's mean, so a mean of 12.3456 is stored as 12.35.
        var counter = CreateCounter(meanEventCounter.ProviderName, meanEventCounter.DisplayName, meanEventCounter.DisplayUnits, Math.Round(meanEventCounter.Mean, 2));
        mySessionDataContainer.SetCounter(counter);
    }

    private void OnSumEventCounter(SumEventCounter sumEventCounter)
    {
        ourLogger.Trace($"{EventName}: {sumEventCounter}");
        if (sumEventCounter.Name is null || !myConfig.IsCounterEnabled(sumEventCounter.ProviderName, sumEventCounter.Name))
        {
            ourLogger.Trace("Filtered");
            return;
        }

        // Sum counters contribute their Increment value, rounded the same way as means.
        var counter = CreateCounter(sumEventCounter.ProviderName, sumEventCounter.DisplayName, sumEventCounter.DisplayUnits, Math.Round(sumEventCounter.Increment, 2));
        mySessionDataContainer.SetCounter(counter);
    }

    /// <summary>
    /// When units are non-empty they are appended in parentheses, so a name "GC Heap Size" with
    /// units "MB" becomes "GC Heap Size (MB)". Null or empty units leave the name unchanged.
    /// </summary>
    private static Counter CreateCounter(string category, string name, [CanBeNull] string tags, double value) =>
        StringUtil.IsNullOrEmpty(tags) ? new Counter(category, name, value) : new Counter(category, $"{name} ({tags})", value);
}
