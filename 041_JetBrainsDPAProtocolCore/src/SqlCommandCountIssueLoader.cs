/*
 * Turns stored SQL command count issues back into model issues. LoadIssue gives the base LoadIssue
 * converters for a total-count occurrence payload and a command-text issue payload, and Bind
 * passes the scope's SQL command count issues and LoadIssue to the base Bind.
 */
using DPA.Core;
using DPA.Core.Model;
using DPA.Core.Model.Issues;
using DPA.Core.Storage.Dal.Issues;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace JetBrains.DPA.Protocol.Core
{
  public class SqlCommandCountIssueLoader : IssueLoader
  {
    public SqlCommandCountIssueLoader(IMetadataLoader metadataLoader, DpaProtocolProcessingScope dpaProtocolProcessingScope, Lifetime lifetime)
      : base(lifetime, metadataLoader, dpaProtocolProcessingScope)
    {
    }

    /// <summary>
    /// The occurrence keeps only TotalCount. The command text is stored as a string id, which
    /// MetadataLoader.LoadString resolves back to text.
    /// </summary>
    public Issue LoadIssue(IssueInfo<SqlCommandTextDalIssuePayload, TotalCountDalOccurrencePayload> issueInfo) =>
      LoadIssue<SqlCommandTextIssuePayload, TotalCountOccurrencePayload, SqlCommandTextDalIssuePayload,
        TotalCountDalOccurrencePayload>(
        issueInfo,
        h => new TotalCountOccurrencePayload(h.TotalCount),
        h => new SqlCommandTextIssuePayload(MetadataLoader.LoadString(h.CommandText)));

    public override void Bind(IDictionaryEvents<IssueId, Issue> loadedIssues) =>
      Bind(DpaProtocolProcessingScope.ActualSqlCommandCountIssues, LoadIssue, loadedIssues);
  }
}
