/*
 * Reports the lifecycle events of one monitoring session to the protocol's statistics model,
 * tagging each event with this session's id. Every public event method forwards its arguments
 * through a lazily built signal wrapper, so the protocol's Statistics value is read only when that
 * event first fires, not at construction. Forking asks the shared solution statistics for a new
 * session, which brings a fresh id, and fires an event linking that id to this one. Past a fixed
 * number of forks per proxy, it returns a null session instead. Besides the wrappers, the proxy
 * holds only the id, the solution statistics and the fork counter.
 */
using System;
using DPA.Core.DataCollector;
using DPA.Core.Model;
using DPA.Core.SolutionComponents;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Util;
using JetBrains.Util.Logging;
using DPA.Core.ShellComponents;
using DPA.Core.Session;

namespace JetBrains.DPA.Protocol.Backend.ShellScope
{
  public class SessionStatisticsProxy : ISessionStatistics
  {
    /// <summary>
    /// Id attached to every event this proxy fires; it is set once in the constructor.
    /// </summary>
    private StatisticsSessionId myId;
    /// <summary>
    /// Source of new sessions when this one forks.
    /// </summary>
    private ISolutionStatistics mySolutionStatistics;
    /// <summary>
    /// Counts fork attempts, root and child together, including refused ones; see
    /// ChildSessionForked.
    /// </summary>
    private int myChildSessionsCounter;
    private static readonly ILogger ourLogger = Logger.GetLogger<SessionStatisticsProxy>();
    /// <summary>
    /// Each field below wraps one protocol statistics event. Lazy defers both the read of
    /// protocolRoot.Statistics.Value and the wrapper's construction to the first Value access, and
    /// in its default mode it builds the wrapper once even if threads race.
    /// </summary>
    private readonly Lazy<StatisticsSignal<ExecutionType, ExecutionMode>> myRunInitiated;
    private readonly Lazy<StatisticsSignal2> myChildSessionForked;
    private readonly Lazy<StatisticsSignal2> myRootSessionForked;
    private readonly Lazy<StatisticsSignal> myStreamingStarted;
    private readonly Lazy<StatisticsSignal<int>> myStreamingCancelled;
    private readonly Lazy<StatisticsSignal> myStreamingSessionStartedReceived;
    private readonly Lazy<StatisticsSignal> myStreamingRundownStarted;
    private readonly Lazy<StatisticsSignal> myStreamingRuntimeStarted;
    private readonly Lazy<StatisticsSignal> myStreamingFinished;
    private readonly Lazy<StatisticsSignal> myStreamingFailed;
    private readonly Lazy<StatisticsSignal> myStreamingProcessingCancelled;
    private readonly Lazy<StatisticsSignal<CollectorSessionStopReason>> myStreamingStopReason;
    private readonly Lazy<StatisticsSignalOnce> myAllocationReceived;
    private readonly Lazy<StatisticsSignalWithIssueTypeOnce> mySuspicionCreated;
    private readonly Lazy<StatisticsSignalWithIssueTypeOnce> mySuspicionPrefiltered;
    private readonly Lazy<StatisticsSignalWithIssueTypeOnce> mySuspicionOverThreshold;
    private readonly Lazy<StatisticsSignalWithIssueTypeOnce> mySuspicionPublished;
    private readonly Lazy<StatisticsSignal<SessionCollectorType>> mySessionCollectorType;
    private readonly Lazy<StatisticsSignal> mySessionDependend;
    private readonly Lazy<StatisticsSignal<SessionFinishReason>> mySessionFinished;
    /// <summary>
    /// Despite its name, this wraps the RootProcessFound event and is fired by RootProcessFound.
    /// </summary>
    private readonly Lazy<StatisticsSignal> myProcessFound;
    private readonly Lazy<StatisticsSignal> myRootProcessSessionStart;
    private readonly Lazy<StatisticsSignal> myChildSessionStart;
    private readonly Lazy<StatisticsSignal> myChildMonitoringStarted;
    private readonly Lazy<StatisticsSignal<DpaFilterReason>> myDpaProcessFiltered;
    private readonly Lazy<StatisticsSignal<MonitoringFilterReason>> myMonitoringProcessFiltered;
    private readonly Lazy<StatisticsSignal<SessionDataStatistics>> mySessionDataStatistics;

    /// <summary>
    /// No signal is built here: each lambda captures protocolRoot and reads Statistics.Value on
    /// first use, so constructing a proxy never touches the statistics model.
    /// </summary>
    public SessionStatisticsProxy(IDpaProtocolRoot protocolRoot, StatisticsSessionId id, ISolutionStatistics solutionStatistics)
    {
      this.myId = id;
      this.mySolutionStatistics = solutionStatistics;
      this.myRunInitiated = new Lazy<StatisticsSignal<ExecutionType, ExecutionMode>>(() => new StatisticsSignal<ExecutionType, ExecutionMode>(protocolRoot.Statistics.Value.RunInitiated));
      this.myChildSessionForked = new Lazy<StatisticsSignal2>(() => new StatisticsSignal2(protocolRoot.Statistics.Value.ChildSessionForked));
      this.myRootSessionForked = new Lazy<StatisticsSignal2>(() => new StatisticsSignal2(protocolRoot.Statistics.Value.RootSessionForked));
      this.myStreamingStarted = new Lazy<StatisticsSignal>(() => new StatisticsSignal(protocolRoot.Statistics.Value.StreamingStarted));
      this.myStreamingCancelled = new Lazy<StatisticsSignal<int>>(() => new StatisticsSignal<int>(protocolRoot.Statistics.Value.StreamingCancelled));
      this.myStreamingSessionStartedReceived = new Lazy<StatisticsSignal>(() => new StatisticsSignal(protocolRoot.Statistics.Value.StreamingSessionStartedReceived));
      this.myStreamingRundownStarted = new Lazy<StatisticsSignal>(() => new StatisticsSignal(protocolRoot.Statistics.Value.StreamingRundownStarted));
      this.myStreamingRuntimeStarted = new Lazy<StatisticsSignal>(() => new StatisticsSignal(protocolRoot.Statistics.Value.StreamingRuntimeStarted));
      this.myStreamingFinished = new Lazy<StatisticsSignal>(() => new StatisticsSignal(protocolRoot.Statistics.Value.StreamingFinished));
      this.myStreamingFailed = new Lazy<StatisticsSignal>(() => new StatisticsSignal(protocolRoot.Statistics.Value.StreamingFailed));
      this.myStreamingProcessingCancelled = new Lazy<StatisticsSignal>(() => new StatisticsSignal(protocolRoot.Statistics.Value.StreamingProcessingCancelled));
      this.myStreamingStopReason = new Lazy<StatisticsSignal<CollectorSessionStopReason>>(() => new StatisticsSignal<CollectorSessionStopReason>(protocolRoot.Statistics.Value.StreamingStopReason));
      this.myAllocationReceived = new Lazy<StatisticsSignalOnce>(() => new StatisticsSignalOnce(protocolRoot.Statistics.Value.AllocationReceived));
      this.mySuspicionCreated = new Lazy<StatisticsSignalWithIssueTypeOnce>(() => new StatisticsSignalWithIssueTypeOnce(protocolRoot.Statistics.Value.SuspicionCreated));
      this.mySuspicionPrefiltered = new Lazy<StatisticsSignalWithIssueTypeOnce>(() => new StatisticsSignalWithIssueTypeOnce(protocolRoot.Statistics.Value.SuspicionPrefiltered));
      this.mySuspicionOverThreshold = new Lazy<StatisticsSignalWithIssueTypeOnce>(() => new StatisticsSignalWithIssueTypeOnce(protocolRoot.Statistics.Value.SuspicionOverThreshold));
      this.mySuspicionPublished = new Lazy<StatisticsSignalWithIssueTypeOnce>(() => new StatisticsSignalWithIssueTypeOnce(protocolRoot.Statistics.Value.SuspicionPublished));
      this.mySessionCollectorType = new Lazy<StatisticsSignal<SessionCollectorType>>(() => new StatisticsSignal<SessionCollectorType>(protocolRoot.Statistics.Value.SessionCollectorType));
      this.mySessionDependend = new Lazy<StatisticsSignal>(() => new StatisticsSignal(protocolRoot.Statistics.Value.SessionDependend));
      this.mySessionFinished = new Lazy<StatisticsSignal<SessionFinishReason>>(() => new StatisticsSignal<SessionFinishReason>(protocolRoot.Statistics.Value.SessionFinished));
      this.myProcessFound = new Lazy<StatisticsSignal>(() => new StatisticsSignal(protocolRoot.Statistics.Value.RootProcessFound));
      this.myRootProcessSessionStart = new Lazy<StatisticsSignal>(() => new StatisticsSignal(protocolRoot.Statistics.Value.RootProcessSessionStart));
      this.myChildSessionStart = new Lazy<StatisticsSignal>(() => new StatisticsSignal(protocolRoot.Statistics.Value.ChildSessionStart));
      this.myChildMonitoringStarted = new Lazy<StatisticsSignal>(() => new StatisticsSignal(protocolRoot.Statistics.Value.ChildMonitoringStarted));
      this.myDpaProcessFiltered = new Lazy<StatisticsSignal<DpaFilterReason>>(() => new StatisticsSignal<DpaFilterReason>(protocolRoot.Statistics.Value.DpaProcessFiltered));
      this.myMonitoringProcessFiltered = new Lazy<StatisticsSignal<MonitoringFilterReason>>(() => new StatisticsSignal<MonitoringFilterReason>(protocolRoot.Statistics.Value.MonitoringProcessFiltered));
      this.mySessionDataStatistics = new Lazy<StatisticsSignal<SessionDataStatistics>>(() => new StatisticsSignal<SessionDataStatistics>(protocolRoot.Statistics.Value.SessionDataStatistics));
    }

    /// <summary>
    /// Fires the run-initiated event with this session's id, the execution type and the execution
    /// mode.
    /// </summary>
    public void RunInitiated(ExecutionType type, ExecutionMode executionMode)
    {
      this.myRunInitiated.Value.Fire(this.myId, type, executionMode);
    }

    /// <summary>
    /// The post-increment means the check sees the old count. Calls made with a count of 0 through
    /// 31 create a session, so the first 32 forks, root and child combined, succeed. The 33rd and
    /// later calls return NullSessionStatistics.Instance without firing anything. The counter still
    /// grows on refused calls.
    /// </summary>
    public ISessionStatistics ChildSessionForked()
    {
      if (this.myChildSessionsCounter++ >= 32)
        return NullSessionStatistics.Instance;
      // The new session's id comes from the solution statistics rather than from this id, so each
      // fork gets its own id. The event records the link as this id followed by the child's id.
      ISessionStatistics session = this.mySolutionStatistics.CreateNewSession();
      this.myChildSessionForked.Value.Fire(this.myId, session.Id);
      // Logs at verbose level: the new id followed by "for ChildSessionForked".
      SessionStatisticsProxy.ourLogger.Verbose(string.Format("{0} for {1}", (object) session.Id, (object) "ChildSessionForked"));
      return session;
    }

    /// <summary>
    /// Shares the counter and the limit of 32 with ChildSessionForked, and only the event fired
    /// differs. For example, 20 child forks plus 12 root forks use up the whole budget.
    /// </summary>
    public ISessionStatistics RootSessionForked()
    {
      if (this.myChildSessionsCounter++ >= 32)
        return NullSessionStatistics.Instance;
      ISessionStatistics session = this.mySolutionStatistics.CreateNewSession();
      this.myRootSessionForked.Value.Fire(this.myId, session.Id);
      SessionStatisticsProxy.ourLogger.Verbose($"{session.Id} for RootSessionForked");
      return session;
    }

    /// <summary>
    /// The streaming methods below each fire their event with only this session's id.
    /// StreamingCancelled and StreamingStopReason are the exceptions, adding a cause or a reason.
    /// </summary>
    public void StreamingStarted()
    {
      this.myStreamingStarted.Value.Fire(this.myId);
    }

    /// <summary>
    /// Passes cause through unchanged as a plain int.
    /// </summary>
    public void StreamingCancelled(int cause)
    {
      this.myStreamingCancelled.Value.Fire(this.myId, cause);
    }

    public void StreamingSessionStartedReceived()
    {
      this.myStreamingSessionStartedReceived.Value.Fire(this.myId);
    }

    public void StreamingRundownStarted()
    {
      this.myStreamingRundownStarted.Value.Fire(this.myId);
    }

    public void StreamingRuntimeStarted()
    {
      this.myStreamingRuntimeStarted.Value.Fire(this.myId);
    }

    public void StreamingFinished()
    {
      this.myStreamingFinished.Value.Fire(this.myId);
    }

    public void StreamingFailed()
    {
      this.myStreamingFailed.Value.Fire(this.myId);
    }

    public void StreamingProcessingCancelled()
    {
      this.myStreamingProcessingCancelled.Value.Fire(this.myId);
    }

    public void StreamingStopReason(CollectorSessionStopReason reason)
    {
      this.myStreamingStopReason.Value.Fire(this.myId, reason);
    }

    /// <summary>
    /// This method calls Fire on every call. StatisticsSignalOnce alone decides what reaches the
    /// protocol.
    /// </summary>
    public void AllocationReceived()
    {
      this.myAllocationReceived.Value.Fire(this.myId);
    }

    /// <summary>
    /// The four suspicion methods pass the issue type along with the id, each through its own
    /// StatisticsSignalWithIssueTypeOnce wrapper.
    /// </summary>
    public void SuspicionCreated(IssueType issueType)
    {
      this.mySuspicionCreated.Value.Fire(this.myId, issueType);
    }

    public void SuspicionPrefiltered(IssueType issueType)
    {
      this.mySuspicionPrefiltered.Value.Fire(this.myId, issueType);
    }

    public void SuspicionOverThreshold(IssueType issueType)
    {
      this.mySuspicionOverThreshold.Value.Fire(this.myId, issueType);
    }

    public void SuspicionPublished(IssueType issueType)
    {
      this.mySuspicionPublished.Value.Fire(this.myId, issueType);
    }

    /// <summary>
    /// Reports which collector type this session uses.
    /// </summary>
    public void SessionCollectorType(SessionCollectorType type)
    {
      this.mySessionCollectorType.Value.Fire(this.myId, type);
    }

    public void SessionDependend()
    {
      this.mySessionDependend.Value.Fire(this.myId);
    }

    /// <summary>
    /// Reports the reason this session finished, tagged with its id.
    /// </summary>
    public void SessionFinished(SessionFinishReason reason)
    {
      this.mySessionFinished.Value.Fire(this.myId, reason);
    }

    /// <summary>
    /// Fires through myProcessFound, which is bound to the protocol's RootProcessFound event.
    /// </summary>
    public void RootProcessFound()
    {
      this.myProcessFound.Value.Fire(this.myId);
    }

    public void RootProcessSessionStart()
    {
      this.myRootProcessSessionStart.Value.Fire(this.myId);
    }

    public void ChildSessionStart()
    {
      this.myChildSessionStart.Value.Fire(this.myId);
    }

    public void ChildMonitoringStarted()
    {
      this.myChildMonitoringStarted.Value.Fire(this.myId);
    }

    /// <summary>
    /// The two filter methods report why a process was filtered, each with its own reason enum and
    /// event.
    /// </summary>
    public void DpaProcessFiltered(DpaFilterReason dpaFilterReason)
    {
      this.myDpaProcessFiltered.Value.Fire(this.myId, dpaFilterReason);
    }

    public void MonitoringProcessFiltered(MonitoringFilterReason monitoringFilterReason)
    {
      this.myMonitoringProcessFiltered.Value.Fire(this.myId, monitoringFilterReason);
    }

    /// <summary>
    /// Forwards the data statistics object as given, tagged with this id.
    /// </summary>
    public void SessionDataStatistics(SessionDataStatistics sessionDataStatistics)
    {
      this.mySessionDataStatistics.Value.Fire(this.myId, sessionDataStatistics);
    }

    /// <summary>
    /// Exposes the id fixed at construction. A parent proxy reads it when it fires the fork event
    /// for this session.
    /// </summary>
    public StatisticsSessionId Id => this.myId;

  }
}
