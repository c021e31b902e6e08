/*
 * Turns stored SQL record count issues back into model issues. LoadIssue gives the base LoadIssue
 * converters for the record-count occurrence payload and the command-text issue payload, and Bind
 * passes the scope's SQL record count issues and LoadIssue to the base Bind with the loaded-issue
 * dictionary.
 */
using DPA.Core;
using DPA.Core.Model;
using DPA.Core.Model.Issues;
using DPA.Core.Storage.Dal.Issues;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace JetBrains.DPA.Protocol.Core
{
  public class SqlRecordCountIssueLoader : IssueLoader
  {
    public SqlRecordCountIssueLoader(IMetadataLoader metadataLoader, DpaProtocolProcessingScope dpaProtocolProcessingScope, Lifetime lifetime)
      : base(lifetime, metadataLoader, dpaProtocolProcessingScope)
    {
    }

    /// <summary>
    /// Unlike the duration loaders, every occurrence field, the threshold included, is copied
    /// without a TimeSpan conversion. Only the command text id goes through
    /// MetadataLoader.LoadString.
    /// </summary>
    public Issue LoadIssue(IssueInfo<SqlCommandTextDalIssuePayload, SqlRecordCountDalOccurrencePayload> issueInfo) =>
      LoadIssue<SqlCommandTextIssuePayload, SqlRecordCountOccurrencePayload, SqlCommandTextDalIssuePayload, SqlRecordCountDalOccurrencePayload>(
        issueInfo,
        h => new SqlRecordCountOccurrencePayload(h.MaxRecordCount, h.TotalRecordCount, h.CommandsCount, h.CommandsCountOverThreshold, h.ActualThreshold),
        h => new SqlCommandTextIssuePayload(MetadataLoader.LoadString(h.CommandText)));

    public override void Bind(IDictionaryEvents<IssueId, Issue> loadedIssues) =>
      Bind(DpaProtocolProcessingScope.ActualSqlRecordCountIssues, LoadIssue, loadedIssues);
  }
}
