/*
 * Records statistics for a single monitoring session whose Id identifies it, so callers pass no
 * id. It also defines the two profiling types that OnStartProfiling accepts. Callers report
 * session start, snapshots, profiling, call stacks, issue counts, issue and range interactions,
 * and paywall steps.
 */
using DPA.Core.ShellComponents;

namespace DPA.Core.SolutionComponents
{
  public enum MonitoringStartProfilingType
  {
    Sampling,
    Timeline
  }

  public interface IMonitoringSessionStatistics
  {
    void OnSessionStarted(bool native);
    void OnMemorySnapshot();
    void OnStartProfiling(MonitoringStartProfilingType type);
    void OnGetCallStacks();
    void ReportIssuesCounts(MonitoringIssuesCounts monitoringIssuesCounts);
    void OnIssueSelected(MonitoringIssueKind kind);
    void OnIssueDefaultAction(MonitoringIssueKind kind);
    void OnSelectRangeForIssue(MonitoringIssueKind kind);
    void OnShowDataForIssueRange(MonitoringIssueKind kind);
    void OnShowAllData();
    void OnRangeManuallySelected();
    void OnShowDataForManualRange();
    void OnClearRange();
    void OnMoveToEnd();

    void OnPaywallShown();
    void OnPaywallRejected();
    void OnPaywallStartTrial();
    void OnPaywallBuy();
  
    StatisticsSessionId Id { get; }
  }
}
