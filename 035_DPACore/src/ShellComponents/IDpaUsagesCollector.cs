/*
 * Receives usage statistics. GetNewSessionId issues the StatisticsSessionId that most other calls
 * take, so one session's events can be grouped, and the fork calls link parent and child ids. The
 * other calls record processing timings, run start and cancellation, filtering, streaming
 * progress, suspicion and issue events per IssueType, and UI actions. Every member except
 * GetNewSessionId returns void.
 */
using System;
using DPA.Core.Model;
using DPA.Core.Session;
using JetBrains.Application.Parts;

namespace DPA.Core.ShellComponents
{
  [DerivedComponentsInstantiationRequirement(InstantiationRequirement.NeedsInternal)]
  public interface IDpaUsagesCollector
  {
    StatisticsSessionId GetNewSessionId();
    
    /// <summary>
    /// Takes the total and five phase durations as separate TimeSpan values, so adding a phase
    /// changes this signature for every implementation.
    /// </summary>
    void LogProcessingPerformance(TimeSpan total, TimeSpan outdating, TimeSpan ilHash, TimeSpan asyncResolver, TimeSpan loading, TimeSpan cleaning);
    
    void SessionDataStatistics(DPA.Core.Session.SessionDataStatistics statistics, StatisticsSessionId id);
    
    void RunInitiated(ExecutionType type, ExecutionMode executionMode, StatisticsSessionId id);
    
    /// <summary>
    /// Unlike RunInitiated, this call takes no StatisticsSessionId, so cancellations are not tied
    /// to a session.
    /// </summary>
    void DpaRunCancelled(
      ExecutionType type,
      DpaCancelReason dpaCancelReason);

    /// <summary>
    /// Both fork calls take the parent id first and the child id second.
    /// </summary>
    void ChildSessionForked(StatisticsSessionId parentId, StatisticsSessionId childId);
    void RootSessionForked(StatisticsSessionId parentId, StatisticsSessionId childId);
    void RootProcessFound(StatisticsSessionId id);
    void RootProcessSessionStart(StatisticsSessionId id);
    void SessionCollectorType(StatisticsSessionId id, SessionCollectorType type);
    void SessionDependend(StatisticsSessionId id);
    void SessionFinished(StatisticsSessionId id, SessionFinishReason reason);
    void ChildSessionStart(StatisticsSessionId id);
    void ChildMonitoringStarted(StatisticsSessionId id);
    void DpaProcessFiltered(StatisticsSessionId id, DpaFilterReason dpaFilterReason);
    void MonitoringProcessFiltered(StatisticsSessionId id, MonitoringFilterReason monitoringFilterReason);
    void StreamingStarted(StatisticsSessionId id);
    /// <summary>
    /// The cancellation cause is a bare int, not an enum.
    /// </summary>
    void StreamingCancelled(StatisticsSessionId id, int cause);
    void StreamingSessionStartedReceived(StatisticsSessionId id);
    void StreamingRundownStarted(StatisticsSessionId id);
    void StreamingRuntimeStarted(StatisticsSessionId id);
    void StreamingFinished(StatisticsSessionId id);
    void StreamingStopReason(StatisticsSessionId id, global::DPA.Core.DataCollector.CollectorSessionStopReason reason);
    void AllocationReceived(StatisticsSessionId id);
    /// <summary>
    /// These four calls record suspicions at different points, each keyed by session and IssueType.
    /// </summary>
    void SuspicionCreated(StatisticsSessionId id, IssueType issueType);
    void SuspicionPublished(StatisticsSessionId id, IssueType issueType);
    void SuspicionPrefiltered(StatisticsSessionId id, IssueType issueType);
    void SuspicionOverThreshold(StatisticsSessionId id, IssueType issueType);
    /// <summary>
    /// From here on, the issue calls carry only an IssueType and no session id.
    /// </summary>
    void IssueActual(IssueType issueType);
    void IssueOverThreshold(IssueType issueType);
    void IssueNotFiltered(IssueType issueType);
    void IssuesSuppressed(IssueType issueType);
    void IssuesNotSuppressed(IssueType issueType);
    void IssuesShownInStatusBar();
    void UiShownWithIssuesDetected();
    void IssueCallStackOpenedAction(IssueType issueType);

    void EtwStartedManually();
    void StreamingFailed(StatisticsSessionId id);
    void StreamingProcessingCancelled(StatisticsSessionId id);

    void HighlighterAdded();
    void ShowRelatedIssuesAction();
    
    void MarkAsFixedAction(IssueType issueType);
    void SuppressAction(IssueType issueType);
    void CopySummaryAction(IssueType issueType);
    void NavigateToMethodAction(IssueType issueType);
    /// <summary>
    /// Both threshold actions pass the chosen value as a long alongside the IssueType.
    /// </summary>
    void SetThresholdFromToolWindow(IssueType issueType, long value);
    void IgnoreByThresholdAction(IssueType issueType, long value);
    void IgnoreByFilterAction(IssueType issueType);
    void NavigateFromStacktraceAction(IssueType issueType);
    void SelectIssueAction(IssueType issueType);
    void ShowIssueHelpAction(IssueType issueType);
    void AutoDisableInspection(IssueType issueType);
    void EnableDisabledInspection(IssueType issueType);
    void IssuesNotificationShown();
    void IssuesFromNotificationOpened();
    void HelpFromNotificationOpened();
  }
}
