/*
 * Writes ASP handler duration issues into the ActualAspHandlerDurationIssues map of the processing
 * scope. AddIssue persists the model issue through the shared ProtocolPersistence and then adds
 * the returned record under the issue id. RemoveIssue only removes that map entry and does not
 * touch persisted data.
 */
using DPA.Core.Model.Id;
using DPA.Core.Storage.Dal.Issues;

namespace JetBrains.DPA.Protocol.Core;

public class AspHandlerDurationIssueProtocolPersistence : IIssueProtocolPersistence
{
    private readonly JetBrains.Rd.Impl.RdMap<IssueId, IssueInfo<EmptyDalIssuePayload, DurationDalOccurrencePayload>> myProtocolIssues;
    private readonly ProtocolPersistence myProtocolPersistence;

    public AspHandlerDurationIssueProtocolPersistence(DpaProtocolProcessingScope root, ProtocolPersistence protocolPersistence)
    {
        myProtocolIssues = root.ActualAspHandlerDurationIssues;
        myProtocolPersistence = protocolPersistence;
    }

    public IssueInfo<EmptyDalIssuePayload, DurationDalOccurrencePayload> PersistIssue(global::DPA.Core.Model.Issue<global::DPA.Core.Model.Issues.EmptyIssuePayload, global::DPA.Core.Model.Issues.DurationOccurrencePayload> allocationIssue)
    {
        // Durations are stored as Ticks, so 2 ms becomes 20000; counts are copied as they are, and
        // the issue payload is an empty one.
        return myProtocolPersistence.PersistIssue(
            allocationIssue,
            h => new DurationDalOccurrencePayload(h.MaxDuration.Ticks, h.TotalDuration.Ticks, h.Count, h.CountOverThreshold, h.ActualThreshold.Ticks), 
            _ => new EmptyDalIssuePayload());
    }

    public void AddIssue(global::DPA.Core.Model.Issue issue)
    {
        // The cast throws unless the issue uses the empty issue payload and the duration
        // occurrence payload.
        var newIssueInfo = PersistIssue((global::DPA.Core.Model.Issue<global::DPA.Core.Model.Issues.EmptyIssuePayload, global::DPA.Core.Model.Issues.DurationOccurrencePayload>)issue);
        myProtocolIssues.Add(issue.IssueId, newIssueInfo);
    }

    public void RemoveIssue(IssueId issueId)
    {
        myProtocolIssues.Remove(issueId);
    }
}
