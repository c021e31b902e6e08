/*
 * Aggregates, per resolved managed method, how long ASP request stages take, and turns each
 * aggregate into a suspicion when streaming finishes. Subclasses subscribe to one after-event and
 * call OnAfter with a trace identifier, method token and end timestamp. OnAfter looks up the start
 * timestamp in the shared ExecutingMap, resolves the method through the call tree and folds the
 * duration into myStatisticsMap. The session-start event supplies the timer resolution used for
 * every duration. A debugger break clears the statistics and stops further accounting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DPA.Core.DataCollector.Dal;
using DPA.Core.DataCollector.Dal.Asp;
using DPA.Core.DataCollector.Dal.Debugger;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Issues;
using DPA.Core.Model.Session;
using DPA.Core.Processing;
using DPA.Core.Session.Metadata;
using JetBrains.Annotations;
using JetBrains.Application.Threading;
using JetBrains.Collections;
using JetBrains.Collections.Viewable;
using JetBrains.Diagnostics.StringInterpolation;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Access;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.Session.Impl.Inspections.Asp;

[UsedImplicitly]
public class AspDurationInspection : IInspection
{
    private static readonly ILogger ourLogger = Logger.GetLogger<AspDurationInspection>();

    /// <summary>
    /// Running aggregate for one method. It is a value type, so Update returns a fresh copy that
    /// the caller must store back into the map.
    /// </summary>
    private struct Durations
    {
        public TimeSpan MaxDuration;
        public TimeSpan TotalDuration;
        public int TotalCount;
        public int CountOverThreshold;

        public Durations(TimeSpan duration, bool overThreshold)
        {
            MaxDuration = duration;
            TotalDuration = duration;
            TotalCount = 1;
            CountOverThreshold = overThreshold ? 1 : 0;
        }

        /// <summary>
        /// Example: max 3 ms, total 5 ms and count 2, followed by a 4 ms call over the threshold,
        /// gives max 4 ms, total 9 ms, count 3 and one more over-threshold call.
        /// </summary>
        public Durations Update(TimeSpan duration, bool overThreshold)
        {
            return new Durations
            {
                MaxDuration = MaxDuration > duration ? MaxDuration : duration,
                TotalDuration = TotalDuration + duration,
                TotalCount = TotalCount + 1,
                CountOverThreshold = CountOverThreshold + (overThreshold ? 1 : 0)
            };
        }
    }

    private readonly Lifetime myLifetime;
    private readonly SessionId mySessionId;

    [NotNull]
    private readonly ExecutingMap myExecutingMap;

    [NotNull]
    private readonly ICallTree myCallTree;

    /// <summary>
    /// Keyed by the managed method index from the call tree. It is filled by OnAfter, emptied on a
    /// debugger break and read once at finalization.
    /// </summary>
    private readonly Dictionary<int, Durations> myStatisticsMap = new();
    private readonly Action myAutoDisableInspectionAction;
    private readonly IShellLocks myShellLocks;
    private readonly IssueType myIssueType;
    public ISignal<Suspicion> OnSuspicion { get; } = new Signal<Suspicion>();
    private int myTotalSuspicionDuration;
    private readonly TimeSpan myThreshold;
    /// <summary>
    /// Set by a debugger break and never cleared here, so all later after-events are ignored.
    /// </summary>
    private bool myDisableProcessing;

    private readonly ViewableProperty<ProcessingState> myProcessingState =
        new(DPA.Core.Processing.ProcessingState.Processing);

    /// <summary>
    /// Events seen in the current auto-disable frame. The frame starts at myLastFrameTimestamp,
    /// which is in raw timer ticks and is 0 until the first frame opens.
    /// </summary>
    private int myEventsCountPerFrame;
    private ulong myLastFrameTimestamp;
    private bool myCheckAutoDisable;
    private readonly TimeSpan myAutoDisableFrameSize;
    private readonly int myAutoDisableEventsPerFrameLimit;

    /// <summary>
    /// Timer ticks per second, taken from the session-start event. GetDuration divides by it.
    /// </summary>
    private ulong myTimerResolution;

    public AspDurationInspection(
        Lifetime lifetime,
        IssueType issueType,
        [NotNull] IDataEventsProvider dataEventsProvider,
        SessionId sessionId,
        [NotNull] IInspectingRelevanceThreshold inspectingRelevanceThreshold,
        [NotNull] ExecutingMap executingMap,
        [NotNull] ICallTree callTree,
        [NotNull] Action autoDisableInspectionAction,
        bool checkAutoDisable,
        TimeSpan autoDisableFrameSize,
        int autoDisableEventsPerFrameLimit,
        [NotNull] IShellLocks shellLocks)
    {
        if (dataEventsProvider == null)
            throw new ArgumentNullException(nameof(dataEventsProvider));
        if (inspectingRelevanceThreshold == null)
            throw new ArgumentNullException(nameof(inspectingRelevanceThreshold));
        if (dataEventsProvider == null)
            throw new ArgumentNullException(nameof(dataEventsProvider));

        myLifetime = lifetime;
        mySessionId = sessionId;
        myExecutingMap = executingMap ?? throw new ArgumentNullException(nameof(executingMap));
        myCallTree = callTree ?? throw new ArgumentNullException(nameof(callTree));
        myAutoDisableInspectionAction = autoDisableInspectionAction ??
                                        throw new ArgumentNullException(
                                            nameof(autoDisableInspectionAction));
        myShellLocks = shellLocks ?? throw new ArgumentNullException(nameof(shellLocks));
        myIssueType = issueType;
        // Thresholds are held as TimeSpan ticks keyed by issue type, so each subclass gets its own
        // limit.
        myThreshold =
            TimeSpan.FromTicks(
                inspectingRelevanceThreshold.GetThresholds()[issueType]);

        myAutoDisableFrameSize = autoDisableFrameSize;
        myAutoDisableEventsPerFrameLimit = autoDisableEventsPerFrameLimit;
        myCheckAutoDisable = checkAutoDisable;

        dataEventsProvider.SessionStarted.Advise(lifetime, sessionStarted =>
        {
            myTimerResolution = sessionStarted.TimerResolution;
        });

        dataEventsProvider.StreamingFinished.Advise(lifetime, FinalizeInspection);
        dataEventsProvider.OnDebuggerBreak.Advise(lifetime, OnDebuggerBreak);
    }

    /// <summary>
    /// Clearing the map means FinalizeInspection later fires no suspicions for this session,
    /// although it still switches to Ready.
    /// </summary>
    private void OnDebuggerBreak(DebuggerBreak obj)
    {
        myStatisticsMap.Clear();
        myDisableProcessing = true;
    }

    /// <summary>
    /// Fires one suspicion for every method in the map, whether or not any of its calls passed the
    /// threshold. The per-method counts travel in the payload.
    /// </summary>
    private void FinalizeInspection(JetBrains.Core.Unit a)
    {
        ourLogger.Verbose(
            $"{myLastFrameTimestamp} - {myEventsCountPerFrame}");

        foreach (var pair in myStatisticsMap)
            ProceedSuspicion(pair.Key, pair.Value);

        ourLogger.Info("SessionId: {0} inspection generate {1} suspicions", mySessionId,
            myTotalSuspicionDuration);
        myProcessingState.Value = DPA.Core.Processing.ProcessingState.Ready;
    }

    private void ProceedSuspicion(int managedMethodIndex, Durations durations)
    {
        myTotalSuspicionDuration++;
        var suspicion = new Suspicion<EmptyIssuePayload, DurationOccurrencePayload>(
            myIssueType,
            myCallTree.ResolveStackTraceByMethodIndex(managedMethodIndex),
            new EmptyIssuePayload(),
            new DurationOccurrencePayload(durations.MaxDuration,
                durations.TotalDuration,
                durations.TotalCount,
                durations.CountOverThreshold,
                myThreshold));

        ourLogger.Trace(
            $"Suspicion: {myIssueType} {suspicion.RuntimeStackTrace.StackFrames.FirstOrDefault()} metric: {suspicion.OccurrencePayload.Metric} max: {suspicion.OccurrencePayload.MaxDuration} total: {suspicion.OccurrencePayload.TotalDuration}");
        OnSuspicion.Fire(suspicion);
    }

    /// <summary>
    /// Converts raw timer ticks to 100 ns TimeSpan ticks. Example: a 2,000,000-tick span at a
    /// resolution of 1,000,000 ticks per second gives 20,000,000 TimeSpan ticks, which is 2
    /// seconds.
    /// </summary>
    private TimeSpan GetDuration(ulong startTick, ulong endTick)
    {
        return TimeSpan.FromTicks((long)((endTick - startTick) * 10000000 / myTimerResolution));
    }

    /// <summary>
    /// Counts events in frames of myAutoDisableFrameSize. An event more than one frame after the
    /// frame start opens a new frame with count 1. Otherwise the count grows, and on reaching the
    /// limit the action is queued once. Example: with a 1 s frame and a limit of 3, events at 5.0
    /// s, 5.2 s and 5.4 s give counts 1, 2 and 3, and the third queues the action.
    /// </summary>
    private void CheckEventRate(ulong timestamp)
    {
        if (!myCheckAutoDisable)
            return;

        if (GetDuration(myLastFrameTimestamp, timestamp) > myAutoDisableFrameSize)
        {
            myLastFrameTimestamp = timestamp;
            myEventsCountPerFrame = 1;
            return;
        }

        ++myEventsCountPerFrame;
        if (myEventsCountPerFrame >= myAutoDisableEventsPerFrameLimit)
        {
            ourLogger.Info(
                $"Auto disable {myIssueType} inspection: {myLastFrameTimestamp} - {myEventsCountPerFrame}");
            myShellLocks.Queue(myLifetime, $"Auto disable {myIssueType} inspection",
                myAutoDisableInspectionAction);
            // This instance keeps aggregating after the action is queued; only the rate check
            // stops.
            myCheckAutoDisable = false;
        }
    }

    protected void OnAfter(string traceIdentifier, Guid mvid, MetadataToken token, ulong timestamp)
    {
        if (myDisableProcessing)
            return;

        // The rate is counted before the lookups, so events whose start or method cannot be found
        // still count toward the limit.
        CheckEventRate(timestamp);

        // Without a start timestamp under this trace identifier, the event is logged and dropped.
        if (!myExecutingMap.TryGetValue(traceIdentifier, out var beforeTimestamp))
        {
            ourLogger.Warn($"Action with id: {traceIdentifier} not found");
            return;
        }

        if (!myCallTree.TryResolveByMethodToken(mvid, token, out var managedMethodIndex))
        {
            ourLogger.Warn($"Not resolved token: {token} mvid: {mvid}");
            return;
        }

        var duration = GetDuration(beforeTimestamp, timestamp);
        // The comparison is strict, so a duration equal to the threshold is not counted as over
        // it. The updated copy is written back because Durations is a struct.
        if (myStatisticsMap.TryGetValue(managedMethodIndex, out var durations))
        {
            myStatisticsMap[managedMethodIndex] =
                durations.Update(duration, duration > myThreshold);
        }
        else
        {
            myStatisticsMap.Add(managedMethodIndex, new Durations(duration, duration > myThreshold));
        }
    }

    public IReadonlyProperty<ProcessingState> ProcessingState => myProcessingState;
}
