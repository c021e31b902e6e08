/*
 * Accumulates allocation-tick events into per-type, per-call-tree-node totals. When streaming
 * finishes, it fires a suspicion for each node whose stack trace has a user frame. Subclasses
 * supply IsMatched to choose which ticks count and Type to label the suspicions. Ticks are keyed
 * first by type ID and then by call tree index, so the same type allocated from different call
 * paths yields separate suspicions.
 */
using System;
using System.Collections.Generic;
using DPA.Core.DataCollector.Dal;
using DPA.Core.DataCollector.Dal.Clr;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Issues;
using DPA.Core.Model.Session;
using DPA.Core.Processing;
using DPA.Core.Session.Metadata;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Diagnostics.StringInterpolation;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.Session.Impl.Inspections.MemoryAllocations;

public abstract class AllocationInspection : IInspection
{
    private static readonly ILogger ourLogger = Logger.GetLogger<AllocationInspection>();

    /// <summary>
    /// TypeName is taken from the first tick seen for a type ID and is not updated by later ticks.
    /// </summary>
    protected class TypeStatistics
    {
        public string TypeName;

        public readonly Dictionary<int, Statistics> ByNodeStatistics = new();

        public void AddTick(int callTreeIndex, long allocationAmount)
        {
            // Statistics is a class, so the instance fetched here is updated in place without
            // being written back.
            if (!ByNodeStatistics.TryGetValue(callTreeIndex, out var statistics))
            {
                statistics = new Statistics();
                ByNodeStatistics.Add(callTreeIndex, statistics);
            }

            statistics.Count++;
            statistics.TotalAmount += allocationAmount;
        }
    }

    protected class Statistics
    {
        public long TotalAmount;
        public long Count;
    }

    private readonly Dictionary<ulong, TypeStatistics> myTypeStatisticsMap = new();
    public ISignal<Suspicion> OnSuspicion { get; } = new Signal<Suspicion>();

    private readonly ViewableProperty<ProcessingState> myProcessingState =
        new(DPA.Core.Processing.ProcessingState.Processing);

    private readonly SessionId mySessionId;

    [NotNull]
    private readonly ICallTree myStackframeResolver;

    /// <summary>
    /// The first counter counts every node processed at finalization. The second counts only nodes
    /// with a user frame, which are the ones fired.
    /// </summary>
    private int myTotalSuspicionCount;
    private int myTotalSuspicionWithUserFrameCount;

    protected abstract bool IsMatched(AllocationTick allocationTick);

    protected abstract IssueType Type { get; }

    protected AllocationInspection(Lifetime lifetime,
        [NotNull] IDataEventsProvider dataEventsProvider,
        SessionId sessionId, [NotNull] ICallTree callTree)
    {
        if (dataEventsProvider == null)
            throw new ArgumentNullException(nameof(dataEventsProvider));

        mySessionId = sessionId;
        myStackframeResolver = callTree ?? throw new ArgumentNullException(nameof(callTree));
        dataEventsProvider.OnAllocationTick.Advise(lifetime, OnAllocationTick);
        dataEventsProvider.StreamingFinished.Advise(lifetime, FinalizeInspection);
    }

    /// <summary>
    /// Switches ProcessingState to Ready after the loops, once all suspicions have been fired.
    /// </summary>
    private void FinalizeInspection(JetBrains.Core.Unit a)
    {
        foreach (var usageStatistic in myTypeStatisticsMap.Values)
        {
            foreach (var pair in usageStatistic.ByNodeStatistics)
            {
                ProceedSuspicion(usageStatistic, pair.Key, pair.Value);
            }
        }

        ourLogger.Info(
            "SessionId: {0}, {1} inspection generate {2} suspicions containing {3} with user frames",
            mySessionId, Type, myTotalSuspicionCount, myTotalSuspicionWithUserFrameCount);
        myProcessingState.Value = DPA.Core.Processing.ProcessingState.Ready;
    }

    private void ProceedSuspicion(
        [NotNull] TypeStatistics type, int callTreeIndex, [NotNull] Statistics statistics)
    {
        myTotalSuspicionCount++;
        var stackTrace = myStackframeResolver.ResolveStackTrace(callTreeIndex);
        // The frame loop runs only when tracing is on, but the stack trace itself is resolved in
        // every case.
        if (ourLogger.IsTraceEnabled())
        {
            ourLogger.Trace(
                $"{nameof(ProceedSuspicion)} {nameof(type)}: {type.TypeName}, {nameof(callTreeIndex)}:{callTreeIndex}");
            foreach (var runtimeStackFrame in stackTrace.StackFrames)
            {
                ourLogger.Trace(runtimeStackFrame.ToString());
            }
        }

        // Nodes without a user frame are counted in the total, but no suspicion is fired for them.
        if (stackTrace.HasUserFrame)
            ++myTotalSuspicionWithUserFrameCount;
        else
            return;

        // Only the summed amount reaches the payload; the tick Count gathered in Statistics is not
        // passed on.
        var suspicion = new Suspicion<AllocationIssuePayload, AllocationOccurrencePayload>(
            Type, stackTrace,
            new AllocationIssuePayload(type.TypeName),
            new AllocationOccurrencePayload(statistics.TotalAmount));

        OnSuspicion.Fire(suspicion);
    }

    private void OnAllocationTick(EventWithCallstack<AllocationTick> allocationTick)
    {
        // Ticks that the subclass rejects leave no entry in the map.
        if (!IsMatched(allocationTick.Event))
            return;

        if (!myTypeStatisticsMap.TryGetValue(allocationTick.Event.TypeID, out var result))
        {
            result = new TypeStatistics { TypeName = allocationTick.Event.TypeName };
            myTypeStatisticsMap.Add(allocationTick.Event.TypeID, result);
        }

        result.AddTick(allocationTick.CallTreeIndex, allocationTick.Event.AllocationAmount);
    }

    /// <summary>
    /// Stays Processing until streaming finishes.
    /// </summary>
    public IReadonlyProperty<ProcessingState> ProcessingState => myProcessingState;
}
