/*
 * Builds the highlighting tooltip for SQL connection-count issues. It adds up the total count from
 * each matching issue's last occurrence, then formats the sum with pluralized connection and issue
 * words.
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
  public class SqlConnectionCountIssueTooltipProvider : IIssueTooltipProvider
  {
    public RichText GetTooltip(IEnumerable<Issue> issues)
    {
      var stats = CalculateStats(issues);
      // Returns null when no issue has the expected generic type; issues of other kinds in the
      // input are ignored rather than counted.
      return stats.IssuesCount == 0 ? null :
        string.Format(Strings.Tooltip_SqlConnectionCountIssue_Template,
                      UnitPresenter.Connections(stats.TotalConnectionsCount),
                      Strings.Choice(Strings.Connection_Plural, stats.TotalConnectionsCount),
                      Strings.Choice(Strings.Issue_Plural, stats.IssuesCount));
    }

    /// <summary>
    /// Two matching issues whose last occurrences report 3 and 4 give a TotalConnectionsCount of 7
    /// and an IssuesCount of 2; the sum is kept as a long.
    /// </summary>
    private IssuesStats CalculateStats(IEnumerable<Issue> issues) =>
      issues
        .OfType<Issue<SqlConnectionStringIssuePayload, TotalCountOccurrencePayload>>()
        .Aggregate(new IssuesStats(), (stats, issue) => new IssuesStats
        {
          TotalConnectionsCount = stats.TotalConnectionsCount + issue.LastConcreteOccurrence.Payload.TotalCount,
          IssuesCount = stats.IssuesCount + 1
        });

    private struct IssuesStats
    {
      public long TotalConnectionsCount;
      public int IssuesCount;
    }
  }
}
