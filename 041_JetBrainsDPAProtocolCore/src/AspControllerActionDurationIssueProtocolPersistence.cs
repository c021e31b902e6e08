/*
 * Writes ASP controller action duration issues into the protocol map taken from the processing
 * scope. AddIssue first persists the model issue through the shared ProtocolPersistence, which
 * converts its durations to ticks, and then stores the result under the issue id. RemoveIssue only
 * drops the map entry.
 */
using DPA.Core.Model.Id;
using DPA.Core.Storage.Dal.Issues;

namespace JetBrains.DPA.Protocol.Core;

public class AspControllerActionDurationIssueProtocolPersistence : IIssueProtocolPersistence
{
    private readonly JetBrains.Rd.Impl.RdMap<IssueId, IssueInfo<EmptyDalIssuePayload, DurationDalOccurrencePayload>> myProtocolIssues;
    private readonly ProtocolPersistence myProtocolPersistence;

    public AspControllerActionDurationIssueProtocolPersistence(DpaProtocolProcessingScope root, ProtocolPersistence protocolPersistence)
    {
        myProtocolIssues = root.ActualAspControllerActionDurationIssues;
        myProtocolPersistence = protocolPersistence;
    }

    public IssueInfo<EmptyDalIssuePayload, DurationDalOccurrencePayload> PersistIssue(global::DPA.Core.Model.Issue<global::DPA.Core.Model.Issues.EmptyIssuePayload, global::DPA.Core.Model.Issues.DurationOccurrencePayload> allocationIssue)
    {
        // Each TimeSpan is kept as its Ticks count, so a 1.5 ms maximum becomes 15000. The issue
        // payload holds nothing, so an empty one is made.
        return myProtocolPersistence.PersistIssue(
            allocationIssue,
            h => new DurationDalOccurrencePayload(h.MaxDuration.Ticks, h.TotalDuration.Ticks, h.Count, h.CountOverThreshold, h.ActualThreshold.Ticks), 
            _ => new EmptyDalIssuePayload());
    }

    public void AddIssue(global::DPA.Core.Model.Issue issue)
    {
        // The cast throws if the issue carries other payload types.
        var newIssueInfo = PersistIssue((global::DPA.Core.Model.Issue<global::DPA.Core.Model.Issues.EmptyIssuePayload, global::DPA.Core.Model.Issues.DurationOccurrencePayload>)issue);
        myProtocolIssues.Add(issue.IssueId, newIssueInfo);
    }

    public void RemoveIssue(IssueId issueId)
    {
        myProtocolIssues.Remove(issueId);
    }
}
