/*
 * Implements session statistics by writing each event name and its argument to the trace log.
 * Nothing is forwarded elsewhere, and the stored session id does not appear in the messages.
 */
using DPA.Core.ShellComponents;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.SolutionComponents
{
  public class LogMonitoringSessionStatistics : IMonitoringSessionStatistics
  {
    /// <summary>
    /// Static logger shared by all instances. Messages are written at trace level, so they appear
    /// only when tracing is enabled for this logger.
    /// </summary>
    private static readonly ILogger ourLogger = Logger.GetLogger<LogMonitoringSessionStatistics>();
    private readonly StatisticsSessionId myId;

    public LogMonitoringSessionStatistics(StatisticsSessionId id)
    {
      myId = id;
    }

    /// <summary>
    /// The native flag is logged as True or False.
    /// </summary>
    public void OnSessionStarted(bool native)
    {
      ourLogger.Trace($"OnSessionStarted {native}");
    }

    public void OnMemorySnapshot()
    {
      ourLogger.Trace("OnMemorySnapshot");
    }

    public void OnStartProfiling(MonitoringStartProfilingType type)
    {
      ourLogger.Trace($"OnStartProfiling {type}");
    }

    public void OnGetCallStacks()
    {
      ourLogger.Trace("OnGetCallStacks");
    }

    /// <summary>
    /// The message text comes from the counts object's ToString, through string interpolation.
    /// </summary>
    public void ReportIssuesCounts(MonitoringIssuesCounts monitoringIssuesCounts)
    {
      ourLogger.Trace($"ReportIssuesCounts {monitoringIssuesCounts}");
    }

    /// <summary>
    /// The issue kind is logged by its enum name, as in the other kind-taking methods.
    /// </summary>
    public void OnIssueSelected(MonitoringIssueKind kind)
    {
      ourLogger.Trace($"OnIssueSelected {kind}");
    }

    public void OnIssueDefaultAction(MonitoringIssueKind kind)
    {
      ourLogger.Trace($"OnIssueDefaultAction {kind}");
    }

    public void OnSelectRangeForIssue(MonitoringIssueKind kind)
    {
      ourLogger.Trace($"OnSelectRangeForIssue {kind}");
    }

    public void OnShowDataForIssueRange(MonitoringIssueKind kind)
    {
      ourLogger.Trace($"OnShowDataForIssueRange {kind}");
    }

    public void OnShowAllData()
    {
      ourLogger.Trace("OnShowAllData");
    }

    public void OnRangeManuallySelected()
    {
      ourLogger.Trace("OnRangeManuallySelected");
    }

    public void OnShowDataForManualRange()
    {
      ourLogger.Trace("OnShowDataForManualRange");
    }

    public void OnClearRange()
    {
      ourLogger.Trace("OnClearRange");
    }

    public void OnMoveToEnd()
    {
      ourLogger.Trace("OnMoveToEnd");
    }

    public void OnPaywallShown()
    {
      ourLogger.Trace("OnPaywallShown");
    }

    public void OnPaywallRejected()
    {
      ourLogger.Trace("OnPaywallRejected");
    }

    public void OnPaywallStartTrial()
    {
      ourLogger.Trace("OnPaywallStartTrial");
    }

    public void OnPaywallBuy()
    {
      ourLogger.Trace("OnPaywallBuy");
    }

    /// <summary>
    /// Returns the id given to the constructor; it is only stored, not logged.
    /// </summary>
    public StatisticsSessionId Id => myId;
  }
}
