/*
 * Turns stored SQL connection count issues back into model issues. LoadIssue gives the base
 * LoadIssue converters for a total-count occurrence payload and a connection-string issue payload,
 * and Bind passes the scope's SQL connection count issues and LoadIssue to the base Bind.
 */
using DPA.Core;
using DPA.Core.Model;
using DPA.Core.Model.Issues;
using DPA.Core.Storage.Dal.Issues;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace JetBrains.DPA.Protocol.Core
{
  public class SqlConnectionCountIssueLoader : IssueLoader
  {
    public SqlConnectionCountIssueLoader(IMetadataLoader metadataLoader, DpaProtocolProcessingScope dpaProtocolProcessingScope, Lifetime lifetime)
      : base(lifetime, metadataLoader, dpaProtocolProcessingScope)
    {
    }

    /// <summary>
    /// The occurrence keeps only TotalCount. The connection string is stored as a string id, which
    /// MetadataLoader.LoadString resolves back to text.
    /// </summary>
    public Issue LoadIssue(IssueInfo<SqlConnectionStringDalIssuePayload, TotalCountDalOccurrencePayload> issueInfo)
      => LoadIssue<SqlConnectionStringIssuePayload, TotalCountOccurrencePayload, SqlConnectionStringDalIssuePayload,
        TotalCountDalOccurrencePayload>(
        issueInfo,
        h => new TotalCountOccurrencePayload(h.TotalCount),
        h => new SqlConnectionStringIssuePayload(MetadataLoader.LoadString(h.ConnectionString)));

    public override void Bind(IDictionaryEvents<IssueId, Issue> loadedIssues) =>
      Bind(DpaProtocolProcessingScope.ActualSqlConnectionCountIssues, LoadIssue, loadedIssues);
  }
}
