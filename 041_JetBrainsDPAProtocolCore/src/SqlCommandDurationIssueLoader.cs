/*
 * Turns stored SQL command duration issues back into model issues. LoadIssue gives the base
 * LoadIssue converters that turn tick fields into TimeSpans and resolve the command text, and Bind
 * passes the scope's SQL command duration issues and LoadIssue to the base Bind.
 */
using System;
using DPA.Core;
using DPA.Core.Model;
using DPA.Core.Model.Issues;
using DPA.Core.Storage.Dal.Issues;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace JetBrains.DPA.Protocol.Core
{
  public class SqlCommandDurationIssueLoader : IssueLoader
  {
    public SqlCommandDurationIssueLoader(IMetadataLoader metadataLoader, DpaProtocolProcessingScope dpaProtocolProcessingScope, Lifetime lifetime)      
      : base(lifetime, metadataLoader, dpaProtocolProcessingScope)
    {
    }

    /// <summary>
    /// MaxDuration, TotalDuration and ActualThreshold are read as ticks, so 30,000,000 becomes
    /// three seconds. The counts are copied, and the command text id is resolved through
    /// MetadataLoader.LoadString.
    /// </summary>
    public Issue LoadIssue(IssueInfo<SqlCommandTextDalIssuePayload, DurationDalOccurrencePayload> issueInfo) =>
      LoadIssue<SqlCommandTextIssuePayload, DurationOccurrencePayload, SqlCommandTextDalIssuePayload, DurationDalOccurrencePayload>(
        issueInfo,
        h => new DurationOccurrencePayload(new TimeSpan(h.MaxDuration), new TimeSpan(h.TotalDuration), h.Count, h.CountOverThreshold, new TimeSpan(h.ActualThreshold)),
        h => new SqlCommandTextIssuePayload(MetadataLoader.LoadString(h.CommandText)));

    public override void Bind(IDictionaryEvents<IssueId, Issue> loadedIssues) =>
      Bind(DpaProtocolProcessingScope.ActualSqlCommandDurationIssues, LoadIssue, loadedIssues);
  }
}
