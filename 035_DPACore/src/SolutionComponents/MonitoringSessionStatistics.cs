/*
 * Binds one session id to a usages collector. Each interface method calls the collector method of
 * the same name and adds the stored id as its first argument, so callers report events without
 * carrying the id. Arguments such as the profiling type, issue kind or issue counts are passed
 * through unchanged.
 */
using DPA.Core.ShellComponents;

namespace DPA.Core.SolutionComponents
{
  public class MonitoringSessionStatistics : IMonitoringSessionStatistics
  {
    /// <summary>
    /// The collector's methods take the session id explicitly; this wrapper supplies it on every
    /// call.
    /// </summary>
    private readonly IMonitoringUsagesCollector myCollector;
    /// <summary>
    /// Fixed at construction and sent with every forwarded event.
    /// </summary>
    private readonly StatisticsSessionId myId;

    public MonitoringSessionStatistics(IMonitoringUsagesCollector collector, StatisticsSessionId id)
    {
      myCollector = collector;
      myId = id;
    }

    public void OnSessionStarted(bool native)
    {
      myCollector.OnSessionStarted(myId, native);
    }

    public void OnMemorySnapshot()
    {
      myCollector.OnMemorySnapshot(myId);
    }

    public void OnStartProfiling(MonitoringStartProfilingType type)
    {
      myCollector.OnStartProfiling(myId, type);
    }

    public void OnGetCallStacks()
    {
      myCollector.OnGetCallStacks(myId);
    }

    /// <summary>
    /// The counts object is passed as-is; this class neither copies nor checks it.
    /// </summary>
    public void ReportIssuesCounts(MonitoringIssuesCounts monitoringIssuesCounts)
    {
      myCollector.ReportIssuesCounts(myId, monitoringIssuesCounts);
    }

    public void OnIssueSelected(MonitoringIssueKind kind)
    {
      myCollector.OnIssueSelected(myId, kind);
    }

    public void OnIssueDefaultAction(MonitoringIssueKind kind)
    {
      myCollector.OnIssueDefaultAction(myId, kind);
    }

    public void OnSelectRangeForIssue(MonitoringIssueKind kind)
    {
      myCollector.OnSelectRangeForIssue(myId, kind);
    }

    public void OnShowDataForIssueRange(MonitoringIssueKind kind)
    {
      myCollector.OnShowDataForIssueRange(myId, kind);
    }

    public void OnShowAllData()
    {
      myCollector.OnShowAllData(myId);
    }

    public void OnRangeManuallySelected()
    {
      myCollector.OnRangeManuallySelected(myId);
    }

    public void OnShowDataForManualRange()
    {
      myCollector.OnShowDataForManualRange(myId);
    }

    public void OnClearRange()
    {
      myCollector.OnClearRange(myId);
    }

    public void OnMoveToEnd()
    {
      myCollector.OnMoveToEnd(myId);
    }

    public void OnPaywallShown()
    {
      myCollector.OnPaywallShown(myId);
    }

    public void OnPaywallRejected()
    {
      myCollector.OnPaywallRejected(myId);
    }

    public void OnPaywallStartTrial()
    {
      myCollector.OnPaywallStartTrial(myId);
    }

    public void OnPaywallBuy()
    {
      myCollector.OnPaywallBuy(myId);
    }

    /// <summary>
    /// The same id that is attached to every forwarded call.
    /// </summary>
    public StatisticsSessionId Id => myId;
  }
}
