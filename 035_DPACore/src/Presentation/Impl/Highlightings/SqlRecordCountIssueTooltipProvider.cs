/*
 * Builds the tooltip for SQL record-count issues. It adds up MaxRecordCount from each matching
 * issue's last occurrence and counts the issues, returning null when none match.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.UI.RichText;
using DPA.Core.Model;
using DPA.Core.Model.Issues;
using DPA.Core.Resources;
using DPA.Core.Util;

namespace DPA.Core.Presentation.Impl.Highlightings
{
  [UsedImplicitly]
  public class SqlRecordCountIssueTooltipProvider : IIssueTooltipProvider
  {
    public RichText GetTooltip(IEnumerable<Issue> issues)
    {
      var stats = this.CalculateStats(issues);
      return stats.IssuesCount == 0 
        ? null
        : string.Format(Strings.Tooltip_SqlRecordCountIssue_Template,
                        UnitPresenter.Records(stats.TotalExecutionCount),
                        Strings.Choice(Strings.Record_Plural, stats.TotalExecutionCount),
                        Strings.Choice(Strings.Issue_Plural, stats.IssuesCount));
    }

    /// <summary>
    /// Only issues typed with SqlCommandTextIssuePayload and SqlRecordCountOccurrencePayload
    /// contribute, and the field named TotalExecutionCount holds the record sum. Maxima of 100 and
    /// 250 yield 350 across 2 issues.
    /// </summary>
    private IssuesStats CalculateStats(IEnumerable<Issue> issues) =>
      issues
        .OfType<Issue<SqlCommandTextIssuePayload, SqlRecordCountOccurrencePayload>>()
        .Aggregate(new IssuesStats(), (stats, issue) => new IssuesStats
        {
          TotalExecutionCount = stats.TotalExecutionCount + issue.LastConcreteOccurrence.Payload.MaxRecordCount,
          IssuesCount = stats.IssuesCount + 1
        });

    private struct IssuesStats
    {
      public long TotalExecutionCount;
      public int IssuesCount;
    }
  }
}
