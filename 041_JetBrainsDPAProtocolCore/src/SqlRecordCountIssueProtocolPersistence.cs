/*
 * Converts SQL record count issues to DAL form and keeps them in the scope's
 * ActualSqlRecordCountIssues map. The shared ProtocolPersistence performs the conversion with one
 * lambda per payload. AddIssue converts and stores by issue id, and RemoveIssue deletes by id.
 */
using DPA.Core.Model.Id;
using DPA.Core.Model.Issues;
using DPA.Core.Storage.Dal.Issues;
using JetBrains.Rd.Impl;

namespace JetBrains.DPA.Protocol.Core
{
  public class SqlRecordCountIssueProtocolPersistence : IIssueProtocolPersistence
  {
    private readonly RdMap<IssueId, IssueInfo<SqlCommandTextDalIssuePayload, SqlRecordCountDalOccurrencePayload>> myProtocolIssues;
    private readonly ProtocolPersistence myProtocolPersistence;

    public SqlRecordCountIssueProtocolPersistence(DpaProtocolProcessingScope root, ProtocolPersistence protocolPersistence)
    {
      myProtocolIssues = root.ActualSqlRecordCountIssues;
      myProtocolPersistence = protocolPersistence;
    }

    public IssueInfo<SqlCommandTextDalIssuePayload, SqlRecordCountDalOccurrencePayload> PersistIssue(global::DPA.Core.Model.Issue<SqlCommandTextIssuePayload, SqlRecordCountOccurrencePayload> allocationIssue)
    {
      // The record counts, command counts and threshold are copied as they are, unlike the
      // duration persistence, which turns its TimeSpans into ticks. The command text goes through
      // PersistString.
      return myProtocolPersistence.PersistIssue(allocationIssue,
        h => new SqlRecordCountDalOccurrencePayload(
          h.MaxRecordCount, h.TotalRecordCount,
          h.CommandsCount, h.CommandsCountOverThreshold,
          h.ActualThreshold),
        h => new SqlCommandTextDalIssuePayload(myProtocolPersistence.PersistString(h.CommandText)));
    }

    public void AddIssue(global::DPA.Core.Model.Issue issue)
    {
      // The cast throws InvalidCastException if the issue carries payloads other than command text
      // and record count.
      myProtocolIssues.Add(issue.IssueId, PersistIssue((global::DPA.Core.Model.Issue<SqlCommandTextIssuePayload, SqlRecordCountOccurrencePayload>)issue));
    }

    public void RemoveIssue(IssueId issueId)
    {
      myProtocolIssues.Remove(issueId);
    }
  }
}
