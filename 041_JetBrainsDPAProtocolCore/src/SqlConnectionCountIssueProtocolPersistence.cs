/*
 * Converts SQL connection count issues to DAL form and keeps them in the scope's
 * ActualSqlConnectionCountIssues map. The shared ProtocolPersistence does the conversion. AddIssue
 * converts and stores an issue under its id, and RemoveIssue deletes it by id.
 */
using DPA.Core.Model.Id;
using DPA.Core.Model.Issues;
using DPA.Core.Storage.Dal.Issues;
using JetBrains.Rd.Impl;

namespace JetBrains.DPA.Protocol.Core
{
  public class SqlConnectionCountIssueProtocolPersistence : IIssueProtocolPersistence
  {
    private readonly RdMap<IssueId, IssueInfo<SqlConnectionStringDalIssuePayload, TotalCountDalOccurrencePayload>> myProtocolIssues;
    private readonly ProtocolPersistence myProtocolPersistence;

    public SqlConnectionCountIssueProtocolPersistence(DpaProtocolProcessingScope root, ProtocolPersistence protocolPersistence)
    {
      myProtocolIssues = root.ActualSqlConnectionCountIssues;
      myProtocolPersistence = protocolPersistence;
    }

    public IssueInfo<SqlConnectionStringDalIssuePayload, TotalCountDalOccurrencePayload> PersistIssue(global::DPA.Core.Model.Issue<SqlConnectionStringIssuePayload, TotalCountOccurrencePayload> allocationIssue)
    {
      // TotalCount is copied unchanged, while the connection string goes through PersistString
      // before it is wrapped in the DAL issue payload.
      return myProtocolPersistence.PersistIssue(allocationIssue,
        h => new TotalCountDalOccurrencePayload(h.TotalCount),
        h => new SqlConnectionStringDalIssuePayload(myProtocolPersistence.PersistString(h.ConnectionString)));

    }

    public void AddIssue(global::DPA.Core.Model.Issue issue)
    {
      // An issue carrying other payload types makes the cast throw InvalidCastException, and then
      // nothing is added.
      myProtocolIssues.Add(issue.IssueId, PersistIssue((global::DPA.Core.Model.Issue<SqlConnectionStringIssuePayload, TotalCountOccurrencePayload>)issue));
    }

    public void RemoveIssue(IssueId issueId)
    {
      myProtocolIssues.Remove(issueId);
    }
  }
}
