/*
 * Declares the Rd models and plain data types that carry statistics, monitoring UI events and
 * processing results between processes. The two statistics classes are signal-only event channels,
 * keyed mostly by StatisticsSessionId. DpaProtocolProcessingScope holds per-category issue maps,
 * session info, processing state and an outdate signal. A consumer attaches its handler for that
 * signal through SetReadyOutdateIssuesFunctor. IssueInfo is the value stored in every issue map,
 * parameterized by issue and occurrence payload types.
 */
using System;
using System.Collections.Immutable;
using DPA.Core;
using DPA.Core.DataCollector;
using DPA.Core.Model;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl;
using DPA.Core.Processing.Impl.ProcessTree;
using DPA.Core.Session;
using DPA.Core.Session.Impl;
using DPA.Core.ShellComponents;
using DPA.Core.SolutionComponents;
using DPA.Core.Storage.Dal;
using DPA.Core.Storage.Dal.Issues;
using DPA.Core.Util;
using JetBrains.Lifetimes;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;
using JetBrains.Util;
using JetBrains.Diagnostics;
using JetBrains.Annotations;
using DPA.Core.Model.Id;

namespace JetBrains.DPA.Protocol.Core
{
  /// <summary>
  /// Signals keep no value, so a subscriber sees only events raised after it advises; most carry
  /// the session id, paired in a tuple with whatever detail the event adds.
  /// </summary>
  [PublicAPI]
  [RdModel]
  public class DpaProtocolStatistics : RdReflectionBindableBase
  {
    /// <summary>
    /// Unlike most members here, these three carry only an IssueType and no session id, so a
    /// receiver cannot tell which session raised them.
    /// </summary>
    public RdSignal<IssueType> IssueActual { get; }
    public RdSignal<IssueType> IssueOverThreshold { get; }
    public RdSignal<IssueType> IssueNotFiltered { get; }

    /// <summary>
    /// Process tree lifecycle events: the forked signals pair two session ids, and the filtered
    /// signals pair a session with the DPA or monitoring filter reason.
    /// </summary>
    public RdSignal<(StatisticsSessionId, ExecutionType, ExecutionMode)> RunInitiated { get; }
    public RdSignal<(StatisticsSessionId, StatisticsSessionId)> ChildSessionForked { get; }
    public RdSignal<(StatisticsSessionId, StatisticsSessionId)> RootSessionForked { get; }
    public RdSignal<StatisticsSessionId> RootProcessFound { get; }
    public RdSignal<StatisticsSessionId> RootProcessSessionStart { get; }
    public RdSignal<StatisticsSessionId> ChildSessionStart { get; }
    public RdSignal<StatisticsSessionId> ChildMonitoringStarted { get; }
    public RdSignal<(StatisticsSessionId, DpaFilterReason)> DpaProcessFiltered { get; }
    public RdSignal<(StatisticsSessionId, MonitoringFilterReason)> MonitoringProcessFiltered { get; }
    public RdSignal<(StatisticsSessionId, SessionDataStatistics)> SessionDataStatistics { get; }

    /// <summary>
    /// Streaming stages of one session; StreamingCancelled adds an int beside the session id, and
    /// StreamingStopReason reports the collector stop reason separately from the finished and
    /// failed signals.
    /// </summary>
    public RdSignal<StatisticsSessionId> StreamingStarted { get; }
    public RdSignal<(StatisticsSessionId, int)> StreamingCancelled { get; }
    public RdSignal<StatisticsSessionId> StreamingSessionStartedReceived { get; }
    public RdSignal<StatisticsSessionId> StreamingRundownStarted { get; }
    public RdSignal<StatisticsSessionId> StreamingRuntimeStarted { get; }
    public RdSignal<StatisticsSessionId> StreamingFinished { get; }
    public RdSignal<StatisticsSessionId> StreamingFailed { get; }
    public RdSignal<StatisticsSessionId> StreamingProcessingCancelled { get; }
    public RdSignal<(StatisticsSessionId, CollectorSessionStopReason)> StreamingStopReason { get; }

    /// <summary>
    /// Suspicion signals by stage, each tagged with the IssueType so a receiver can count per
    /// session and per issue type.
    /// </summary>
    public RdSignal<StatisticsSessionId> AllocationReceived { get; }
    public RdSignal<(StatisticsSessionId, IssueType)> SuspicionCreated { get; }
    public RdSignal<(StatisticsSessionId, IssueType)> SuspicionPrefiltered { get; }
    public RdSignal<(StatisticsSessionId, IssueType)> SuspicionOverThreshold { get; }
    public RdSignal<(StatisticsSessionId, IssueType)> SuspicionPublished { get; }

    public RdSignal<(StatisticsSessionId, SessionCollectorType)> SessionCollectorType { get; }
    public RdSignal<StatisticsSessionId> SessionDependend { get; }
    public RdSignal<(StatisticsSessionId, SessionFinishReason)> SessionFinished { get; }

    /// <summary>
    /// The only member here whose payload has neither a session id nor an issue type.
    /// </summary>
    public RdSignal<PerformanceStatistics> ProcessingPerformance { get; }
  }

  /// <summary>
  /// Monitoring UI events as signals: mostly a bare session id, with a tuple where the event adds a
  /// flag, a profiling type, issue counts or an issue kind.
  /// </summary>
  [PublicAPI]
  [RdModel]
  public class MonitoringProtocolStatistics : RdReflectionBindableBase
  {
    public RdSignal<(StatisticsSessionId, bool)> OnSessionStarted { get; }
    public RdSignal<StatisticsSessionId> OnMemorySnapshot { get; }
    public RdSignal<(StatisticsSessionId, MonitoringStartProfilingType)> OnStartProfiling { get; }
    public RdSignal<StatisticsSessionId> OnGetCallStacks { get; }
    public RdSignal<(StatisticsSessionId, MonitoringIssuesCounts)> ReportIssuesCounts { get; }
    public RdSignal<(StatisticsSessionId, MonitoringIssueKind)> OnIssueSelected { get; }
    public RdSignal<(StatisticsSessionId, MonitoringIssueKind)> OnIssueDefaultAction { get; }
    public RdSignal<(StatisticsSessionId, MonitoringIssueKind)> OnSelectRangeForIssue { get; }
    public RdSignal<(StatisticsSessionId, MonitoringIssueKind)> OnShowDataForIssueRange { get; }
    public RdSignal<StatisticsSessionId> OnShowAllData { get; }
    public RdSignal<StatisticsSessionId> OnRangeManuallySelected { get; }
    public RdSignal<StatisticsSessionId> OnShowDataForManualRange { get; }
    public RdSignal<StatisticsSessionId> OnClearRange { get; }
    public RdSignal<StatisticsSessionId> OnMoveToEnd { get; }
    public RdSignal<StatisticsSessionId> OnPaywallShown { get; }
    public RdSignal<StatisticsSessionId> OnPaywallRejected { get; }
    public RdSignal<StatisticsSessionId> OnPaywallStartTrial { get; }
    public RdSignal<StatisticsSessionId> OnPaywallBuy { get; }
  }

  /// <summary>
  /// Start data for one launch path: build configuration, the DevenvPid process id, whether the
  /// session runs under debugging, and the root process filter.
  /// </summary>
  public record struct VsSessionStart(BuildConfigurationInfo ConfigurationInfo,
    int DevenvPid,
    bool UnderDebugging,
    MonitoringProcessFilter RootProcessFilter);

  /// <summary>
  /// Start data for the other launch path: the build configuration plus a ProcessStartInfo.
  /// </summary>
  public record struct ResharperSessionStart(
    BuildConfigurationInfo ConfigurationInfo,
    ProcessStartInfo ProcessStartInfo);

  /// <summary>
  /// As a struct it is copied on assignment, so changing a copy read out of one of the issue maps
  /// does not change the stored entry.
  /// </summary>
  public struct IssueInfo<TDalIssuePayload, TDalOccurrencePayload> : IIssueInfo
    where TDalOccurrencePayload : unmanaged, IDalOccurrencePayload
  {
    [UsedImplicitly] public IssueId IssueId;
    [UsedImplicitly] public IssueType IssueType;
    [UsedImplicitly] public DalIssue DalIssue;
    [UsedImplicitly] public TDalIssuePayload AllocationDalIssuePayload;
    [UsedImplicitly] public DalOccurrence<TDalOccurrencePayload> LastDalOccurrence;
    [UsedImplicitly] public DalOccurrence<TDalOccurrencePayload> MaxPayloadDalOccurrence;
    [UsedImplicitly] public DalOccurrence<TDalOccurrencePayload> LastDalOccurrenceOverThreshold;

    /// <summary>
    /// Prints only the IssueId, so two infos for the same issue print alike even when their
    /// occurrences differ.
    /// </summary>
    public override string ToString()
    {
      return IssueId.ToString();
    }

    /// <summary>
    /// Implements IIssueInfo by returning the IssueId field, letting callers read the key without
    /// knowing the payload type parameters.
    /// </summary>
    public IssueId GetIssueId()
    {
      return IssueId;
    }
  }

  /// <summary>
  /// Processing results shared over Rd: one map per issue category keyed by IssueId, each pairing
  /// an issue payload type with the occurrence payload type that category records.
  /// </summary>
  [PublicAPI]
  [RdModel]
  public class DpaProtocolProcessingScope : RdReflectionBindableBase
  {
    /// <summary>
    /// The three allocation maps share one IssueInfo type, so an entry's category is known only
    /// from the map holding it.
    /// </summary>
    public RdMap<IssueId, IssueInfo<AllocationDalIssuePayload, AllocationDalOccurrencePayload>> ActualClosureAllocationIssues { get; }
    public RdMap<IssueId, IssueInfo<AllocationDalIssuePayload, AllocationDalOccurrencePayload>> ActualLohAllocationIssues { get; }
    public RdMap<IssueId, IssueInfo<AllocationDalIssuePayload, AllocationDalOccurrencePayload>> ActualTopSohAllocationIssues { get; }
    /// <summary>
    /// SQL maps differ by occurrence payload (total count, record count or duration) and by issue
    /// payload (command text or connection string).
    /// </summary>
    public RdMap<IssueId, IssueInfo<SqlCommandTextDalIssuePayload, TotalCountDalOccurrencePayload>> ActualSqlCommandCountIssues { get; }
    public RdMap<IssueId, IssueInfo<SqlCommandTextDalIssuePayload, SqlRecordCountDalOccurrencePayload>> ActualSqlRecordCountIssues { get; }
    public RdMap<IssueId, IssueInfo<SqlConnectionStringDalIssuePayload, TotalCountDalOccurrencePayload>> ActualSqlConnectionCountIssues { get; }
    public RdMap<IssueId, IssueInfo<SqlCommandTextDalIssuePayload, DurationDalOccurrencePayload>> ActualSqlCommandDurationIssues { get; }
    /// <summary>
    /// These three share an empty issue payload type and differ only by which map holds them.
    /// </summary>
    public RdMap<IssueId, IssueInfo<EmptyDalIssuePayload, DurationDalOccurrencePayload>> ActualAspControllerActionDurationIssues { get; }
    public RdMap<IssueId, IssueInfo<EmptyDalIssuePayload, DurationDalOccurrencePayload>> ActualAspHandlerDurationIssues { get; }
    public RdMap<IssueId, IssueInfo<EmptyDalIssuePayload, DurationDalOccurrencePayload>> ActualAspViewComponentDurationIssues { get; }

    /// <summary>
    /// Session details keyed by SessionId, beside the current ProcessingState; both synchronize
    /// with the peer like the maps above.
    /// </summary>
    public RdMap<SessionId, DalSessionInfo> SessionInfos { get; }
    public RdProperty<ProcessingState> ProcessingState { get; }
    /// <summary>
    /// Carries an IssueId to whatever handler SetReadyOutdateIssuesFunctor attached.
    /// </summary>
    public RdSignal<IssueId> OutdateIssue { get; }

    /// <summary>
    /// Advises OutdateIssue for the given lifetime and forwards each fired IssueId to outdateIssue;
    /// the subscription ends when the lifetime terminates, and a second call adds a second handler,
    /// so each id is then forwarded twice.
    /// </summary>
    public void SetReadyOutdateIssuesFunctor(Lifetime lifetime, Action<IssueId> outdateIssue)
    {
      OutdateIssue.Advise(lifetime, issuesId => outdateIssue.Invoke(issuesId));
    }
  }
}
