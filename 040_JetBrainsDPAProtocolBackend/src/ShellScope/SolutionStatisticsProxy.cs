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
  /// <summary>
  /// Solution-wide statistics sink. It hands out per-session proxies and forwards issue-level
  /// events that carry no session id.
  /// </summary>
  [UsedImplicitly]
  public class SolutionStatisticsProxy : ISolutionStatistics
  {
    private IDpaProtocolRoot myProtocolRoot;
    private readonly Lazy<SolutionStatisticsSignalWithIssueTypeOnce> myIssueActual;
    private readonly Lazy<SolutionStatisticsSignalWithIssueTypeOnce> myIssueOverThreshold;
    private readonly Lazy<SolutionStatisticsSignalWithIssueTypeOnce> myIssueNotFiltered;
    private int myLastActivityId;

    public SolutionStatisticsProxy(IDpaProtocolRoot protocolRoot)
    {
      this.myProtocolRoot = protocolRoot;
      this.myIssueActual = new Lazy<SolutionStatisticsSignalWithIssueTypeOnce>(() => new SolutionStatisticsSignalWithIssueTypeOnce(this.myProtocolRoot.Statistics.Value.IssueActual));
      this.myIssueOverThreshold = new Lazy<SolutionStatisticsSignalWithIssueTypeOnce>(() => new SolutionStatisticsSignalWithIssueTypeOnce(this.myProtocolRoot.Statistics.Value.IssueOverThreshold));
      this.myIssueNotFiltered = new Lazy<SolutionStatisticsSignalWithIssueTypeOnce>(() => new SolutionStatisticsSignalWithIssueTypeOnce(this.myProtocolRoot.Statistics.Value.IssueNotFiltered));
      // Ids made here start at 1000000 and rise by one per new session: 1000000, 1000001, and so
      // on. The increment is plain, not atomic.
      this.myLastActivityId = 1000000;
    }

    private StatisticsSessionId GetNewSessionId()
    {
      return new StatisticsSessionId(this.myLastActivityId++);
    }

    public ISessionStatistics CreateNewSession()
    {
      // Each call makes a proxy with a new id. Each proxy keeps its own fork counter and lazy
      // signals.
      return new SessionStatisticsProxy(this.myProtocolRoot, this.GetNewSessionId(), this);
    }

    public void LogProcessingPerformance(TimeSpan total, TimeSpan outdating, TimeSpan ilHash, TimeSpan asyncResolver, TimeSpan loading, TimeSpan cleaning)
    {
      // Sent straight through with no lazy wrapper, so it reads Statistics.Value on every call.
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
    /// Wraps an existing id without allocating a new one. Calling this twice for one id gives two
    /// proxies with separate fork counters.
    /// </summary>
    public ISessionStatistics GetSessionStatistics(StatisticsSessionId statisticsSessionId)
    {
      return new SessionStatisticsProxy(this.myProtocolRoot, statisticsSessionId, this);
    }

  }
}
