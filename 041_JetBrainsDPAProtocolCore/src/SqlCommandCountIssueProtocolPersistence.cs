/*
 * Converts SQL command count issues to DAL form and keeps them in the ActualSqlCommandCountIssues
 * map of the scope given at construction. The conversion is delegated to the shared
 * ProtocolPersistence. AddIssue converts an issue and stores it under its id, and RemoveIssue
 * deletes by id.
 */
using DPA.Core.Model.Id;
using DPA.Core.Model.Issues;
using DPA.Core.Storage.Dal.Issues;
using JetBrains.Rd.Impl;

namespace JetBrains.DPA.Protocol.Core
{
  public class SqlCommandCountIssueProtocolPersistence : IIssueProtocolPersistence
  {
    private readonly RdMap<IssueId, IssueInfo<SqlCommandTextDalIssuePayload, TotalCountDalOccurrencePayload>> myProtocolIssues;
    private readonly ProtocolPersistence myProtocolPersistence;

    public SqlCommandCountIssueProtocolPersistence(DpaProtocolProcessingScope root, ProtocolPersistence protocolPersistence)
    {
      myProtocolIssues = root.ActualSqlCommandCountIssues;
      myProtocolPersistence = protocolPersistence;
    }

    public IssueInfo<SqlCommandTextDalIssuePayload, TotalCountDalOccurrencePayload> PersistIssue(global::DPA.Core.Model.Issue<SqlCommandTextIssuePayload, TotalCountOccurrencePayload> allocationIssue)
    {
      // TotalCount is copied unchanged, while the command text goes through PersistString before
      // it is wrapped in the DAL issue payload.
      return myProtocolPersistence.PersistIssue(allocationIssue,
        h => new TotalCountDalOccurrencePayload(h.TotalCount),
        h => new SqlCommandTextDalIssuePayload(myProtocolPersistence.PersistString(h.CommandText)));

    }

    public void AddIssue(global::DPA.Core.Model.Issue issue)
    {
      // An issue with other payload types makes the cast throw InvalidCastException before the map
      // is touched.
      myProtocolIssues.Add(issue.IssueId, PersistIssue((global::DPA.Core.Model.Issue<SqlCommandTextIssuePayload, TotalCountOccurrencePayload>)issue));
    }

    public void RemoveIssue(IssueId issueId)
    {
      myProtocolIssues.Remove(issueId);
    }
  }
}
