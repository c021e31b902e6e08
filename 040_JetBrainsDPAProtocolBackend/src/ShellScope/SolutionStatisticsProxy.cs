/*
 * Reports solution-wide statistics to the protocol and hands out per-session proxies that share
 * this object. New sessions take ids from a counter that starts at 1000000 and rises by one.
 * Existing ids are wrapped without touching the counter. Issue events pass through lazily built
 * wrappers, so the protocol's statistics model is read only when each first fires. Processing
 * performance is sent straight to that model.
 */
using System;
using DPA.Core.Model;
using DPA.Core.Session;
using DPA.Core.ShellComponents;
using DPA.Core.SolutionComponents;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Diagnostics;
using JetBrains.Platform.RdFramework.Util;
using JetBrains.Annotations;

namespace JetBrains.DPA.Protocol.Backend.ShellScope
{
  [UsedImplicitly]
  public class SolutionStatisticsProxy : ISolutionStatistics
  {
    /// <summary>
    /// Shared with every session proxy this object creates.
    /// </summary>
    private IDpaProtocolRoot myProtocolRoot;
    private readonly Lazy<SolutionStatisticsSignalWithIssueTypeOnce> myIssueActual;
    private readonly Lazy<SolutionStatisticsSignalWithIssueTypeOnce> myIssueOverThreshold;
    private readonly Lazy<SolutionStatisticsSignalWithIssueTypeOnce> myIssueNotFiltered;
    /// <summary>
    /// Next id to hand out; GetNewSessionId post-increments it.
    /// </summary>
    private int myLastActivityId;

    public SolutionStatisticsProxy(IDpaProtocolRoot protocolRoot)
    {
      this.myProtocolRoot = protocolRoot;
      this.myIssueActual = new Lazy<SolutionStatisticsSignalWithIssueTypeOnce>(() => new SolutionStatisticsSignalWithIssueTypeOnce(this.myProtocolRoot.Statistics.Value.IssueActual));
      this.myIssueOverThreshold = new Lazy<SolutionStatisticsSignalWithIssueTypeOnce>(() => new SolutionStatisticsSignalWithIssueTypeOnce(this.myProtocolRoot.Statistics.Value.IssueOverThreshold));
      this.myIssueNotFiltered = new Lazy<SolutionStatisticsSignalWithIssueTypeOnce>(() => new SolutionStatisticsSignalWithIssueTypeOnce(this.myProtocolRoot.Statistics.Value.IssueNotFiltered));
      this.myLastActivityId = 1000000;
    }

    /// <summary>
    /// Returns the current value, then advances it: the first call yields 1000000 and the second
    /// 1000001.
    /// </summary>
    private StatisticsSessionId GetNewSessionId()
    {
      return new StatisticsSessionId(this.myLastActivityId++);
    }

    /// <summary>
    /// Passes itself as the new proxy's solution statistics, so that proxy's forks also draw ids
    /// from this counter.
    /// </summary>
    public ISessionStatistics CreateNewSession()
    {
      return new SessionStatisticsProxy(this.myProtocolRoot, this.GetNewSessionId(), this);
    }

    /// <summary>
    /// Packs the six durations into one PerformanceStatistics and fires it with no session id.
    /// Unlike the issue events, this reads Statistics.Value on every call.
    /// </summary>
    public void LogProcessingPerformance(TimeSpan total, TimeSpan outdating, TimeSpan ilHash, TimeSpan asyncResolver, TimeSpan loading, TimeSpan cleaning)
    {
      this.myProtocolRoot.Statistics.Value.ProcessingPerformance.Fire(new PerformanceStatistics()
      {
        Total = total,
        Outdating = outdating,
        ILHash = ilHash,
        AsyncResolver = asyncResolver,
        Loading = loading,
        Cleaning = cleaning
      });
    }

    /// <summary>
    /// Solution-level issue events carry only the issue type, not a session id.
    /// </summary>
    public void IssueActual(IssueType issueType)
    {
      this.myIssueActual.Value.Fire(issueType);
    }

    public void IssueOverThreshold(IssueType issueType)
    {
      this.myIssueOverThreshold.Value.Fire(issueType);
    }

    public void IssueNotFiltered(IssueType issueType)
    {
      this.myIssueNotFiltered.Value.Fire(issueType);
    }

    /// <summary>
    /// Builds a fresh proxy for an existing id on each call, and its fork counter starts at zero.
    /// So two proxies for the same id can each fork 32 times.
    /// </summary>
    public ISessionStatistics GetSessionStatistics(StatisticsSessionId statisticsSessionId)
    {
      return new SessionStatisticsProxy(this.myProtocolRoot, statisticsSessionId, this);
    }

    // The actions below happen in the IDE's UI and are counted there; the backend has no UI and the
    // protocol's statistics carry none of them, so here they record nothing.
    public void DpaRunCancelled(ExecutionType type, DpaCancelReason cancelReason) { }
    public void IssuesShownInStatusBar() { }
    public void UiShownWithIssuesDetected() { }
    public void IssueCallStackOpenedAction(IssueType issueType) { }
    public void IssuesSuppressed(IssueType issueType) { }
    public void IssuesNotSuppressed(IssueType issueType) { }
    public void EtwStartedManually() { }
    public void HighlighterAdded() { }
    public void ShowRelatedIssuesAction() { }
    public void MarkAsFixedAction(IssueType issueType) { }
    public void SuppressAction(IssueType issueType) { }
    public void CopySummaryAction(IssueType issueType) { }
    public void NavigateToMethodAction(IssueType issueType) { }
    public void SetThresholdFromToolWindow(IssueType issueType, long value) { }
    public void IgnoreByThresholdAction(IssueType issueType, long value) { }
    public void IgnoreByFilterAction(IssueType issueType) { }
    public void NavigateFromStacktraceAction(IssueType issueType) { }
    public void SelectIssueAction(IssueType issueType) { }
    public void ShowIssueHelpAction(IssueType issueType) { }
    public void AutoDisableInspection(IssueType issueType) { }
    public void EnableDisabledInspection(IssueType issueType) { }
    public void IssuesNotificationShown() { }
    public void IssuesFromNotificationOpened() { }
    public void HelpFromNotificationOpened() { }

  }
}
