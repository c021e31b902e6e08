/*
 * Describes what a data collector session should gather: flags, refresh interval, metrics and
 * event-counter providers. Add merges two such requests, Sub removes one from another, and
 * ToCollectorSessionArgs flattens the result. Add and Sub return new values and leave both
 * operands as they are.
 */
using System;
using System.Linq;
using DPA.Core.Model;
using JetBrains.Rider.Model;
using DPA.Core.Util;
using JetBrains.Diagnostics;
using JetBrains.Util;

namespace DPA.Core.Processing
{
    public record struct CollectorParameters(
        DataCollector.CollectFlags Flags = DataCollector.CollectFlags.None,
        int? RefreshInterval = null,
        DataCollector.MetricsProviderInfo MetricsProviderInfo = null,
        DataCollector.CountersProviderInfo[] EventCountersProviders = null
    )
    {
        public CollectorSessionArgs ToCollectorSessionArgs()
        {
            // Flags are passed as their raw ulong value. Counter providers become one comma-joined
            // string, or null when the array is null or empty. All three metrics arguments are
            // null when no metrics provider is set.
            return new CollectorSessionArgs(
                (ulong) Flags,
                RefreshInterval,
                (EventCountersProviders?.Length ?? 0) > 0
                    ? string.Join(",", EventCountersProviders.Select(x => x.CountersProviderToString()))
                    : null,
                MetricsProviderInfo?.MetricsToString(),
                MetricsProviderInfo?.MaxTimeSeries,
                MetricsProviderInfo?.MaxHistograms);
        }

        /// <summary>
        /// RefreshInterval is not checked, so a value that carries only an interval still counts as
        /// empty.
        /// </summary>
        public bool IsEmpty =>
            Flags == DataCollector.CollectFlags.None
            && (EventCountersProviders == null || EventCountersProviders.Length == 0)
            && (MetricsProviderInfo == null || MetricsProviderInfo.Metrics.IsEmpty());

        public CollectorParameters Add(CollectorParameters parameters)
        {
            // Flags are OR-ed and the shorter interval wins, e.g. 500 and 1000 give 500. A null
            // side simply yields the other side. Counter providers are joined and passed through
            // Distinct.
            return new(
                Flags | parameters.Flags,
                RefreshInterval != null
                    ? (parameters.RefreshInterval != null
                        ? Math.Min(RefreshInterval.Value, parameters.RefreshInterval.Value)
                        : RefreshInterval.Value)
                    : parameters.RefreshInterval,
                MetricsProviderInfo != null
                    ? (parameters.MetricsProviderInfo != null
                        ? MetricsProviderInfo.Add(parameters.MetricsProviderInfo)
                        : MetricsProviderInfo)
                    : parameters.MetricsProviderInfo,
                EventCountersProviders != null
                    ? (parameters.EventCountersProviders != null
                        ? EventCountersProviders.Concat(parameters.EventCountersProviders).Distinct().ToArray()
                        : EventCountersProviders)
                    : parameters.EventCountersProviders);
        }

        public CollectorParameters Sub(CollectorParameters parameters)
        {
            // A non-null metrics provider or counters array in the argument clears that whole part
            // here, whatever it contains. The interval is kept unchanged.
            return new(
                Flags & ~parameters.Flags,
                RefreshInterval,
                parameters.MetricsProviderInfo != null ? null : MetricsProviderInfo,
                parameters.EventCountersProviders != null ? null : EventCountersProviders);
        }
    }
}
