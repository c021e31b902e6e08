/*
 * Records usage statistics for one DPA session by forwarding each event to the shared collector,
 * tagged with this session's id. Some events are reduced to their first occurrence.
 * AllocationReceived is reported once per session, and each suspicion event is reported once per
 * issue type per session. Forking a child or root session asks the collector for a fresh id,
 * reports the link, and returns a new SessionStatistics. Past the fork limit, forking returns
 * NullSessionStatistics, which silently drops every event.
 */
using System;
using DPA.Core.Assembler;
using DPA.Core.DataCollector;
using DPA.Core.Model;
using DPA.Core.Session;
using DPA.Core.ShellComponents;

namespace DPA.Core.SolutionComponents;

public class SessionStatistics : ISessionStatistics
{
  /// <summary>
  /// Caps how many sessions one parent may fork. Child forks and root forks share this budget.
  /// </summary>
  public const int ChildSessionsLimit = 32;
  
  private readonly IDpaUsagesCollector myCollector;
  private readonly UsageCollectorCallOnce myAllocationReceived;
  private readonly UsageCollectorCallOnceWithIssueType mySuspicionCreated;
  private readonly UsageCollectorCallOnceWithIssueType mySuspicionPublished;
  private readonly UsageCollectorCallOnceWithIssueType mySuspicionPrefiltered;
  private readonly UsageCollectorCallOnceWithIssueType mySuspicionOverThreshold;

  /// <summary>
  /// Each session builds its own once-only wrappers, so deduplication is scoped to this session id
  /// rather than to the collector.
  /// </summary>
  public SessionStatistics(IDpaUsagesCollector collector, StatisticsSessionId id)
  {
    myId = id;
    myCollector = collector;
    myAllocationReceived = new UsageCollectorCallOnce(myCollector.AllocationReceived);
    mySuspicionCreated = new UsageCollectorCallOnceWithIssueType(myCollector.SuspicionCreated);
    mySuspicionPublished = new UsageCollectorCallOnceWithIssueType(myCollector.SuspicionPublished);
    mySuspicionPrefiltered = new UsageCollectorCallOnceWithIssueType(myCollector.SuspicionPrefiltered);
    mySuspicionOverThreshold = new UsageCollectorCallOnceWithIssueType(myCollector.SuspicionOverThreshold);
  }

  public StatisticsSessionId Id => myId;

  public void SessionDataStatistics(SessionDataStatistics sessionDataStatistics) => myCollector.SessionDataStatistics(sessionDataStatistics, myId);

  public void RunInitiated(ExecutionType type, ExecutionMode executionMode) => myCollector.RunInitiated(type, executionMode, myId);

  public ISessionStatistics ChildSessionForked()
  {
    // The old counter value is compared before incrementing. With a limit of 32, calls 1 to 32 see
    // values 0 to 31 and fork, while call 33 sees 32 and gets the null object. The counter keeps
    // rising on every call, including rejected ones.
    if (myChildSessionsCounter++ >= ChildSessionsLimit)
      return NullSessionStatistics.Instance;
    var newSessionId = myCollector.GetNewSessionId();
    myCollector.ChildSessionForked(myId, newSessionId);
    return new SessionStatistics(myCollector, newSessionId);
  }

  public ISessionStatistics RootSessionForked()
  {
    // Uses the same counter and limit as ChildSessionForked, so, for example, 20 child forks leave
    // room for only 12 root forks.
    if (myChildSessionsCounter++ >= ChildSessionsLimit)
      return NullSessionStatistics.Instance;
    var newSessionId = myCollector.GetNewSessionId();
    myCollector.RootSessionForked(myId, newSessionId);
    return new SessionStatistics(myCollector, newSessionId);
  }

  public void StreamingStarted() => myCollector.StreamingStarted(myId);

  public void StreamingCancelled(int cause) => myCollector.StreamingCancelled(myId, cause);

  public void StreamingSessionStartedReceived() => myCollector.StreamingSessionStartedReceived(myId);

  public void StreamingRundownStarted() => myCollector.StreamingRundownStarted(myId);

  public void StreamingRuntimeStarted() => myCollector.StreamingRuntimeStarted(myId);

  public void StreamingFinished() => myCollector.StreamingFinished(myId);

  public void StreamingStopReason(CollectorSessionStopReason reason) => myCollector.StreamingStopReason(myId, reason);

  public void StreamingFailed() => myCollector.StreamingFailed(myId);

  public void StreamingProcessingCancelled() => myCollector.StreamingProcessingCancelled(myId);

  /// <summary>
  /// Only the first allocation in this session reaches the collector.
  /// </summary>
  public void AllocationReceived() => myAllocationReceived.Log(myId);

  /// <summary>
  /// These four suspicion events each report a given issue type at most once for this session.
  /// </summary>
  public void SuspicionCreated(IssueType issueType) => mySuspicionCreated.Log(myId, issueType);

  public void SuspicionPublished(IssueType issueType) => mySuspicionPublished.Log(myId, issueType);

  public void SuspicionPrefiltered(IssueType issueType) => mySuspicionPrefiltered.Log(myId, issueType);

  public void SuspicionOverThreshold(IssueType issueType) => mySuspicionOverThreshold.Log(myId, issueType);

  public void RootProcessFound() => myCollector.RootProcessFound(myId);

  public void RootProcessSessionStart() => myCollector.RootProcessSessionStart(myId);

  public void SessionCollectorType(SessionCollectorType type) => myCollector.SessionCollectorType(myId, type);
  
  public void SessionDependend() => myCollector.SessionDependend(myId);
  public void SessionFinished(SessionFinishReason reason) => myCollector.SessionFinished(myId, reason);

  public void ChildSessionStart() => myCollector.ChildSessionStart(myId);

  public void ChildMonitoringStarted() => myCollector.ChildMonitoringStarted(myId);
  public void DpaProcessFiltered(DpaFilterReason dpaFilterReason) => myCollector.DpaProcessFiltered(myId, dpaFilterReason);

  public void MonitoringProcessFiltered(MonitoringFilterReason monitoringFilterReason) => myCollector.MonitoringProcessFiltered(myId, monitoringFilterReason);


  private readonly StatisticsSessionId myId;
  private int myChildSessionsCounter;

  /// <summary>
  /// Drops its delegate after the first successful call so that later calls return at once. If the
  /// delegate throws, the field is not cleared and the next call tries again.
  /// </summary>
  private class UsageCollectorCallOnce
  {
    private Action<StatisticsSessionId> myAction;

    public UsageCollectorCallOnce(Action<StatisticsSessionId> action) => myAction = action;

    public void Log(StatisticsSessionId id)
    {
      if (myAction == null)
      {
        return;
      }

      myAction(id);
      myAction = null;
    }
  }

  /// <summary>
  /// Tracks reported issue types in a per-type boolean vector. The flag is set only after the
  /// delegate returns, so a throwing call is retried on the next log of that type.
  /// </summary>
  private class UsageCollectorCallOnceWithIssueType
  {
    private Action<StatisticsSessionId, IssueType> myAction;
    private readonly IssueTypeVector<bool> myReportedIssueTypes;

    public UsageCollectorCallOnceWithIssueType(Action<StatisticsSessionId, IssueType> action)
    {
      myAction = action;
      myReportedIssueTypes = new IssueTypeVector<bool>();
    }

    public void Log(StatisticsSessionId statisticsSessionId, IssueType issueType)
    {
      if (myReportedIssueTypes[issueType])
      {
        return;
      }

      myAction(statisticsSessionId, issueType);
      myReportedIssueTypes[issueType] = true;
    }
  }
}

/// <summary>
/// Null object returned once the fork limit is reached. Every event is a no-op, forking returns
/// this same instance, and Id is StatisticsSessionId.Null, so callers need no null checks.
/// </summary>
public class NullSessionStatistics : ISessionStatistics
{
  public void RunInitiated(ExecutionType type, ExecutionMode executionMode)
  {
  }

  public void RunExecuted(ExecutionType type)
  {
  }

  public ISessionStatistics ChildSessionForked() => this;

  public ISessionStatistics RootSessionForked() => this;

  public void StreamingStarted()
  {
  }

  public void StreamingCancelled(int cause)
  {
  }

  public void StreamingSessionStartedReceived()
  {  }

  public void StreamingRundownStarted()
  {
  }

  public void StreamingRuntimeStarted()
  {
  }


  public void StreamingFinished()
  {
  }

  public void StreamingFailed()
  {}

  public void StreamingProcessingCancelled()
  {}

  public void StreamingStopReason(CollectorSessionStopReason reason)
  {
  }


  public void AllocationReceived()
  {
  }

  public void SuspicionCreated(IssueType issueType)
  {
  }

  public void SuspicionPrefiltered(IssueType issueType)
  {
  }

  public void SuspicionOverThreshold(IssueType issueType)
  {
  }

  public void SuspicionPublished(IssueType issueType)
  {
  }

  public void SessionCollectorType(SessionCollectorType type)
  {
  }
  
  public void SessionDependend()
  {
  }
  
  public void SessionFinished(SessionFinishReason reason)
  {
  }

  public void RootProcessFound()
  {
  }

  public void RootProcessSessionStart()
  {
  }

  public void ChildSessionStart()
  {
  }

  public void ChildMonitoringStarted()
  {
  }

  public void DpaProcessFiltered(DpaFilterReason dpaFilterReason)
  {
  }

  public void MonitoringProcessFiltered(MonitoringFilterReason monitoringFilterReason)
  {
  }

  public void SessionDataStatistics(Session.SessionDataStatistics sessionDataStatistics)
  {
  }

  public StatisticsSessionId Id => StatisticsSessionId.Null;

  public static ISessionStatistics Instance = new NullSessionStatistics();
}
