using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.UI.RichText;
using DPA.Core.Model;
using DPA.Core.Model.Issues;
using DPA.Core.Model.Session;
using DPA.Core.Resources;
using DPA.Core.Util;

namespace DPA.Core.Presentation.Impl.Highlightings
{
  /// <summary>
  /// Longest and total durations of the issues' last occurrences; other issues are skipped.
  /// </summary>
  [UsedImplicitly]
  public class AspViewComponentDurationIssueTooltipProvider : IIssueTooltipProvider
  {
    public RichText GetTooltip(IEnumerable<Issue> issues) =>
      GetTooltip<EmptyIssuePayload>(issues, Strings.Tooltip_AspViewComponentDurationIssue_Template);

    /// <summary>Also serves the SQL command-duration tooltip: only the payload type and the template differ.</summary>
    internal static RichText GetTooltip<TIssuePayload>(IEnumerable<Issue> issues, string template)
      where TIssuePayload : IIssuePayload<TIssuePayload>
    {
      var payloads = issues.OfType<Issue<TIssuePayload, DurationOccurrencePayload>>()
        .Select(issue => issue.LastConcreteOccurrence.Payload).ToList();
      return payloads.Count == 0
        ? null
        : string.Format(template,
          UnitPresenter.Duration(payloads.Max(payload => payload.MaxDuration), true),
          UnitPresenter.Duration(TimeSpan.FromTicks(payloads.Sum(payload => payload.TotalDuration.Ticks)), true),
          Strings.Choice(Strings.Issue_Plural, payloads.Count));
    }
  }
}
