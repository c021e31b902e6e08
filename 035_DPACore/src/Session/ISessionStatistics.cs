/*
 * Records usage statistics across a session's life: run start, forking, streaming stages,
 * suspicion counts by IssueType, child and root session events, filtering reasons and the session
 * finish. Forking returns a new statistics object for the new session.
 */
using DPA.Core.DataCollector;
using DPA.Core.Model;
using DPA.Core.ShellComponents;
using JetBrains.ReSharper.Psi;

namespace DPA.Core.Session
{
  public interface ISessionStatistics
  {
    /// <summary>
    /// Called when a run starts, with its execution type and mode.
    /// </summary>
    void RunInitiated(ExecutionType type, ExecutionMode executionMode);
    // The usages collector counts sessions from RunInitiated; the mediator's session id adds nothing it records.
    void SessionCreated(int sessionId) { }
    /// <summary>
    /// Each fork returns its own ISessionStatistics, so child and root sessions record on separate
    /// objects.
    /// </summary>
    ISessionStatistics ChildSessionForked();
    ISessionStatistics RootSessionForked();
    void StreamingStarted();
    /// <summary>
    /// The cause is a raw int, not an enum.
    /// </summary>
    void StreamingCancelled(int cause);
    void StreamingSessionStartedReceived();
    void StreamingRundownStarted();
    void StreamingRuntimeStarted();
    void StreamingFinished();
    void StreamingFailed();
    void StreamingProcessingCancelled();
    void StreamingStopReason(CollectorSessionStopReason reason);
    void AllocationReceived();
    /// <summary>
    /// These four methods each count suspicions of one IssueType at a different point: created,
    /// prefiltered, over threshold and published.
    /// </summary>
    void SuspicionCreated(IssueType issueType);
    void SuspicionPrefiltered(IssueType issueType);
    void SuspicionOverThreshold(IssueType issueType);
    void SuspicionPublished(IssueType issueType);
    void SessionCollectorType(SessionCollectorType type);
    void SessionDependend();

    void SessionFinished(SessionFinishReason reason);
    void RootProcessFound();
    void RootProcessSessionStart();
    void ChildSessionStart();
    void ChildMonitoringStarted();
    void DpaProcessFiltered(DpaFilterReason dpaFilterReason);
    void MonitoringProcessFiltered(MonitoringFilterReason monitoringFilterReason);
    void SessionDataStatistics(SessionDataStatistics sessionDataStatistics);

    StatisticsSessionId Id { get; }
  }
}
