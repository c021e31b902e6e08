/*
 * Reconstructs garbage-collection intervals from CLR start and stop events, publishes them as Gc
 * events on the session timeline, and can also feed them to a GC pressure issue calculator. Start
 * and stop notifications are stored under a lock in a shared queue, each as an offset from the
 * timeline start. Allocation samples go into an allocation-counter window guarded by its own lock.
 * On each timer tick, queued events older than the processing delay are paired start-to-stop,
 * removed and published. When the pressure setting is on, the pairs also go to the issue
 * calculator, whose callbacks open and close GcPressure issues and attach the largest allocation
 * consumer as the payload.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DPA.Core.Session;
using DPA.Core.Settings;
using DPA.Monitoring.Services.EventHandlers.GcPressure;
using JetBrains.Collections;
using JetBrains.Common.Util.Analysis;
using JetBrains.Lifetimes;

namespace DPA.Monitoring.Services.EventHandlers;

public class GcEventHandler
{
    /// <summary>
    /// Events that arrived less than this long ago stay in the queue until a later tick.
    /// </summary>
    private static readonly TimeSpan ourProcessingDelay = TimeSpan.FromMilliseconds(100);
    /// <summary>
    /// The issue calculator receives this as its threshold.
    /// </summary>
    private static readonly TimeSpan ourIssueTimeThreshold = TimeSpan.FromMilliseconds(4000);

    public GcEventHandler(Lifetime lifetime,
                          IMonitoringSessionDataContainer sessionDataContainer,
                          IClrEvents source,
                          ClrSessionTickCalculator sessionTickCalculator,
                          TimerService timerService,
                          IMonitoringSharedSettings settings)
    {
        var gcEvents = new List<GcEvent>();

        // Allocation samples are kept over three issue thresholds, 3 × 4000 ms = 12 s; the last
        // argument is one second.
        var allocationCounters = new AllocationCounters(sessionDataContainer.Now, ourIssueTimeThreshold + ourIssueTimeThreshold + ourIssueTimeThreshold, TimeSpan.FromSeconds(1));
        var issueCalculator = new IssueCalculator<(Issue Issue, IssuePayload Payload)>(
            ourIssueTimeThreshold,
            sessionDataContainer.Timeline.StartTime,
            () => sessionDataContainer.Now,
            t =>
            {
                var payload = new IssuePayload(null);
                // Marks the allocation counters as inside an issue until the stop callback clears
                // the flag.
                allocationCounters.IsIssue = true;
                return (sessionDataContainer.StartIssue(MonitoringDataKind.GcPressure, t, payload), payload);
            },
            (issue, t) =>
            {
                allocationCounters.IsIssue = false;
                // Finds the largest allocation consumer between the issue's start and its stop
                // time and stores it in the payload object created at start, then closes the
                // issue.
                var maxAllocationConsumer = allocationCounters.GetMaxAllocation(sessionDataContainer.Now, issue.Issue.Start, t);
                issue.Payload.Data.Value = maxAllocationConsumer;
                sessionDataContainer.StopIssue(issue.Issue, t);
            });
        {
            source.OnGcStart.AdviseWithTimestamp(lifetime, gcStart =>
            {
                // Events that arrive before ticks can be converted to times are dropped, not
                // deferred.
                if (!sessionTickCalculator.CanConvert)
                    return;
                lock (gcEvents)
                {
                    // Keeps both the event's time, as an offset from the timeline start, and the
                    // container time at which it arrived; the arrival time drives the processing
                    // delay.
                    gcEvents.Add(new GcEvent(sessionTickCalculator.ToDateTime(gcStart.Timestamp) - sessionDataContainer.Timeline.StartTime, sessionDataContainer.Now, false));
                }
            });

            source.OnGcStop.AdviseWithTimestamp(lifetime, gcStop =>
            {
                if (!sessionTickCalculator.CanConvert)
                    return;
                lock (gcEvents)
                {
                    gcEvents.Add(new GcEvent(sessionTickCalculator.ToDateTime(gcStop.Timestamp) - sessionDataContainer.Timeline.StartTime, sessionDataContainer.Now, true));
                }
            });

            source.OnAllocationTickWithCallstack.AdviseWithTimestamp(lifetime, allocation =>
            {
                if (!sessionTickCalculator.CanConvert)
                    return;
                lock (allocationCounters)
                {
                    allocationCounters.AddAllocation(
                        sessionDataContainer.Now,
                        sessionTickCalculator.ToDateTime(allocation.Timestamp),
                        allocation.Event.Event.TypeID,
                        allocation.Event.Event.TypeName,
                        allocation.Event.Event.AllocationAmount);
                }
            });

            // The issue calculator is disposed together with the lifetime.
            lifetime.AddDispose(issueCalculator);

            timerService.Tick.Advise(lifetime, _ =>
            {
                List<PressureCalculatorInput> gcTimes = new();
                lock (gcEvents)
                {
                    int? startIndex = null;
                    for (int i = 0; i < gcEvents.Count; i++)
                    {
                        var gcEvent = gcEvents[i];
                        // The scan stops at the first event that arrived within the processing
                        // delay, leaving it and everything after it for a later tick.
                        if (gcEvent.ReportTimestamp > sessionDataContainer.Now - ourProcessingDelay)
                            break;
                        // Only the earliest open start is paired with the next stop. A stop seen
                        // with no open start, or a further start seen while one is open, is left
                        // in the queue.
                        if (startIndex is null && !gcEvent.IsStop)
                        {
                            startIndex = i;
                        }
                        else if (startIndex is not null && gcEvent.IsStop)
                        {
                            gcTimes.Add(new PressureCalculatorInput(gcEvents[startIndex.Value].EventTimestamp, gcEvents[i].EventTimestamp));
                            // The later index is removed first so that startIndex still points at
                            // the start event.
                            gcEvents.RemoveAt(i);
                            gcEvents.RemoveAt(startIndex.Value);

                            // Two items were removed, so stepping back two and letting the loop
                            // advance resumes at the element that followed the stop. For the queue
                            // [startA, startB, stopC, startD, stopE], A–C and then D–E are paired,
                            // and B stays queued with its index already passed for this tick.
                            i -= 2;
                            startIndex = null;
                        }
                    }
                }

                foreach (var gcTime in gcTimes)
                {
                    // Offsets are converted back to absolute times by adding the timeline start.
                    sessionDataContainer.AddEvent(
                        MonitoringDataKind.Gc,
                        sessionDataContainer.Timeline.StartTime + gcTime.Started,
                        sessionDataContainer.Timeline.StartTime + gcTime.Finished);
                }

                // Gc events are published whatever this setting is; only issue detection is
                // skipped when it is off.
                if (!settings.IsEnabledGcPressureInspection.Value)
                    return;
                // The calculator's start and stop callbacks read and flag the allocation counters,
                // which the allocation handler updates under this same lock.
                lock (allocationCounters)
                {
                    issueCalculator.Calculate(gcTimes);
                }
            });
        }
    }

    /// <summary>
    /// EventTimestamp is the offset from the timeline start; ReportTimestamp is the container time
    /// at which the event arrived.
    /// </summary>
    private readonly record struct GcEvent(TimeSpan EventTimestamp, DateTime ReportTimestamp, bool IsStop);
}
