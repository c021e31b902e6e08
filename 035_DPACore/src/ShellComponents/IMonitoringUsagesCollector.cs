/*
 * Records monitoring usage statistics at shell level. Every call takes a StatisticsSessionId
 * followed by the same data as the matching IMonitoringSessionStatistics member, which holds its
 * session id in its Id property instead.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Application.Parts;
using JetBrains.Rider.Model;
using JetBrains.Util;

namespace DPA.Core.ShellComponents
{
  [DerivedComponentsInstantiationRequirement(InstantiationRequirement.NeedsInternal)]
  public interface IMonitoringUsagesCollector
  {
    void OnSessionStarted(StatisticsSessionId sessionId, bool native);
    void OnMemorySnapshot(StatisticsSessionId sessionId);
    /// <summary>
    /// The profiling type, issue counts and issue kind are written with a SolutionComponents
    /// prefix, resolved from within the DPA.Core namespace.
    /// </summary>
    void OnStartProfiling(StatisticsSessionId sessionId, SolutionComponents.MonitoringStartProfilingType type);
    void OnGetCallStacks(StatisticsSessionId sessionId);
    void ReportIssuesCounts(StatisticsSessionId sessionId, SolutionComponents.MonitoringIssuesCounts monitoringIssuesCounts);
    void OnIssueSelected(StatisticsSessionId sessionId, SolutionComponents.MonitoringIssueKind kind);
    void OnIssueDefaultAction(StatisticsSessionId sessionId, SolutionComponents.MonitoringIssueKind kind);
    void OnSelectRangeForIssue(StatisticsSessionId sessionId, SolutionComponents.MonitoringIssueKind kind);
    void OnShowDataForIssueRange(StatisticsSessionId sessionId, SolutionComponents.MonitoringIssueKind kind);
    void OnShowAllData(StatisticsSessionId sessionId);
    void OnRangeManuallySelected(StatisticsSessionId sessionId);
    void OnShowDataForManualRange(StatisticsSessionId sessionId);
    void OnClearRange(StatisticsSessionId sessionId);
    void OnMoveToEnd(StatisticsSessionId sessionId);
    /// <summary>
    /// The four paywall calls record that the paywall was shown and whether it was rejected, a
    /// trial was started or a purchase was made.
    /// </summary>
    void OnPaywallShown(StatisticsSessionId sessionId);
    void OnPaywallRejected(StatisticsSessionId sessionId);
    void OnPaywallStartTrial(StatisticsSessionId sessionId);
    void OnPaywallBuy(StatisticsSessionId sessionId);
  }
}
