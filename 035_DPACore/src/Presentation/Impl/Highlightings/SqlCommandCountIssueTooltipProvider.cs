using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.UI.RichText;
using DPA.Core.Model;
using DPA.Core.Model.Issues;
using DPA.Core.Resources;

namespace DPA.Core.Presentation.Impl.Highlightings
{
  /// <summary>
  /// Builds the hover text for SQL command-count issues from each issue's last occurrence; other issues are skipped.
  /// </summary>
  [UsedImplicitly]
  public class SqlCommandCountIssueTooltipProvider : IIssueTooltipProvider
  {
    public RichText GetTooltip(IEnumerable<Issue> issues)
    {
      var matched = issues.OfType<Issue<SqlCommandTextIssuePayload, TotalCountOccurrencePayload>>().ToList();
      var total = matched.Sum(issue => issue.LastConcreteOccurrence.Payload.TotalCount);
      return matched.Count == 0
        ? null
        : string.Format(Strings.Tooltip_SqlCommandCountIssue_Template, total, Strings.Choice(Strings.Time_Plural, total),
          Strings.Choice(Strings.Issue_Plural, matched.Count));
    }
  }
}
