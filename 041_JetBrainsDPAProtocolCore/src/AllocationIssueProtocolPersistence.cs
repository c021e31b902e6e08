/*
 * Converts allocation issues from the core model into their DAL form and keeps them in one
 * protocol map, which each subclass picks from a processing scope. AddIssue converts and stores an
 * issue under its id, and RemoveIssue drops it by id. The conversion itself is done by the shared
 * ProtocolPersistence.
 */
using DPA.Core.Model.Id;
using DPA.Core.Model.Issues;
using DPA.Core.Storage.Dal.Issues;
using JetBrains.Rd.Impl;

namespace JetBrains.DPA.Protocol.Core
{
  public class AllocationIssueProtocolPersistence : IIssueProtocolPersistence
  {
    private readonly ProtocolPersistence myProtocolPersistence;
    private readonly RdMap<IssueId, IssueInfo<AllocationDalIssuePayload, AllocationDalOccurrencePayload>> myProtocolIssues;

    /// <summary>
    /// Protected, so only subclasses can build it, and each one supplies the map to write to.
    /// </summary>
    protected AllocationIssueProtocolPersistence(ProtocolPersistence protocolPersistence, RdMap<IssueId, IssueInfo<AllocationDalIssuePayload, AllocationDalOccurrencePayload>> protocolIssues)
    {
      myProtocolPersistence = protocolPersistence;
      myProtocolIssues = protocolIssues;
    }

    public IssueInfo<AllocationDalIssuePayload, AllocationDalOccurrencePayload> PersistIssue(global::DPA.Core.Model.Issue<AllocationIssuePayload, AllocationOccurrencePayload> allocationIssue)
    {
      // The occurrence lambda keeps TotalAmount as it is, while the type name goes through
      // PersistString before it is wrapped.
      return myProtocolPersistence.PersistIssue(allocationIssue,
        h => new AllocationDalOccurrencePayload(h.TotalAmount),
        h => new AllocationDalIssuePayload(myProtocolPersistence.PersistString(h.AllocatedTypeName)));
    }

    public void AddIssue(global::DPA.Core.Model.Issue issue)
    {
      // The cast throws InvalidCastException if the issue carries other payload types, and then
      // nothing is added.
      myProtocolIssues.Add(issue.IssueId, PersistIssue((global::DPA.Core.Model.Issue<AllocationIssuePayload, AllocationOccurrencePayload>)issue));
    }

    public void RemoveIssue(IssueId issueId)
    {
      myProtocolIssues.Remove(issueId);
    }
  }
}
