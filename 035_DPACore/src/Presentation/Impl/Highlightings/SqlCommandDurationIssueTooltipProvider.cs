using System;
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
  /// <summary>
  /// Longest and total durations of the issues' last occurrences; other issues are skipped.
  /// </summary>
  [UsedImplicitly]
  public class SqlCommandDurationIssueTooltipProvider : IIssueTooltipProvider
  {
    public RichText GetTooltip(IEnumerable<Issue> issues)
    {
      var payloads = issues.OfType<Issue<SqlCommandTextIssuePayload, DurationOccurrencePayload>>()
        .Select(issue => issue.LastConcreteOccurrence.Payload).ToList();
      return payloads.Count == 0
        ? null
        : string.Format(Strings.Tooltip_SqlCommandDurationIssue_Template,
          UnitPresenter.Duration(payloads.Max(payload => payload.MaxDuration), true),
          UnitPresenter.Duration(TimeSpan.FromTicks(payloads.Sum(payload => payload.TotalDuration.Ticks)), true),
          Strings.Choice(Strings.Issue_Plural, payloads.Count));
    }
  }
}
