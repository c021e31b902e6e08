/*
 * Builds the hover text for groups of allocation and ASP.NET duration issues. Each provider keeps
 * only the issues with its expected payload types and folds them into a small stats struct taken
 * from each issue's last concrete occurrence. It then fills a localized template with the totals
 * and a pluralised issue count. The allocation providers share the folding in an abstract base and
 * differ only in their template, while the two duration providers each carry their own copy of the
 * same logic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DPA.Core.Model;
using DPA.Core.Model.Issues;
using DPA.Core.Util;
using JetBrains.Annotations;
using JetBrains.UI.RichText;

using Strings = DPA.Core.Resources.Strings;

namespace DPA.Core.Presentation.Impl.Highlightings
{
  public abstract class AllocationIssueTooltipProvider : IIssueTooltipProvider
  {
    /// <summary>
    /// The allocation path always formats text, even when no issue matched and the stats are all
    /// zero; the duration providers below return null in that case.
    /// </summary>
    public RichText GetTooltip(IEnumerable<Issue> issues)
    {
      return FormatTooltipString(CalculateStats(issues));
    }

    protected abstract string FormatTooltipString(IssuesStats stats);

    private IssuesStats CalculateStats(IEnumerable<Issue> issues)
    {
      // OfType drops issues of any other payload shape. Aggregate starts from a zeroed struct and
      // builds a new one per issue, so an empty sequence yields SumAmount 0 and IssuesCount 0, and
      // two issues of 30 MB and 20 MB sum to the bytes of 50 MB.
      return issues
        .OfType<Issue<AllocationIssuePayload, AllocationOccurrencePayload>>()
        .Aggregate(new IssuesStats(),
          (stats, issue) => new IssuesStats
          {
            SumAmount = stats.SumAmount + issue.LastConcreteOccurrence.Payload.TotalAmount,
            IssuesCount = stats.IssuesCount + 1
          });
    }

    /// <summary>
    /// Mutable value type used as the fold accumulator; each step replaces it rather than editing
    /// it in place.
    /// </summary>
    protected struct IssuesStats
    {
      public long SumAmount;
      public int IssuesCount;
    }
  }

  [UsedImplicitly]
  public class ClosureAllocationIssueTooltipProvider : AllocationIssueTooltipProvider
  {
    protected override string FormatTooltipString(IssuesStats stats)
      => string.Format(Strings.Tooltip_ClosureAllocationIssue_Template,
        stats.SumAmount.ConvertToMB(),
        Strings.Choice(Strings.Issue_Plural, stats.IssuesCount));
  }

  [UsedImplicitly]
  public class LohAllocationIssueTooltipProvider : AllocationIssueTooltipProvider
  {
    protected override string FormatTooltipString(IssuesStats stats)
      => string.Format(Strings.Tooltip_LohAllocationIssue_Template,
        stats.SumAmount.ConvertToMB(),
        Strings.Choice(Strings.Issue_Plural, stats.IssuesCount));
  }

  [UsedImplicitly]
  public class TopSohAllocationIssueTooltipProvider : AllocationIssueTooltipProvider
  {
    protected override string FormatTooltipString(IssuesStats stats)
      => string.Format(Strings.Tooltip_SohAllocationIssue_Template,
        stats.SumAmount.ConvertToMB(),
        Strings.Choice(Strings.Issue_Plural, stats.IssuesCount));
  }

  [UsedImplicitly]
  public class AspControllerActionDurationIssueTooltipProvider : IIssueTooltipProvider
  {
    private struct IssuesStats
    {
      public TimeSpan TotalDuration;
      public TimeSpan MaxDuration;
      public int IssuesCount;
    }

    public RichText GetTooltip(IEnumerable<Issue> issues)
    {
      var stats = CalculateStats(issues);
      // A count of zero means no issue had the duration payload type, and the provider returns
      // null instead of a tooltip; otherwise the string result converts to RichText.
      return stats.IssuesCount != 0
        ? string.Format(Strings.Tooltip_AspControllerActionDurationIssue_Template,
          UnitPresenter.Duration(stats.MaxDuration, true),
          UnitPresenter.Duration(stats.TotalDuration, true),
          Strings.Choice(Strings.Issue_Plural, stats.IssuesCount))
        : null;
    }

    private IssuesStats CalculateStats(IEnumerable<Issue> issues)
    {
      return issues
        .OfType<Issue<EmptyIssuePayload, DurationOccurrencePayload>>()
        .Aggregate(new IssuesStats(),
          (stats, issue) => new IssuesStats
          {
            TotalDuration = stats.TotalDuration + issue.LastConcreteOccurrence.Payload.TotalDuration,
            MaxDuration = issue.LastConcreteOccurrence.Payload.MaxDuration > stats.MaxDuration ? issue.LastConcreteOccurrence.Payload.MaxDuration : stats.MaxDuration,
            IssuesCount = stats.IssuesCount + 1
          });
    }
  }

  [UsedImplicitly]
  public class AspHandlerDurationIssueTooltipProvider : IIssueTooltipProvider
  {
    private struct IssuesStats
    {
      public TimeSpan TotalDuration;
      public TimeSpan MaxDuration;
      public int IssuesCount;
    }

    public RichText GetTooltip(IEnumerable<Issue> issues)
    {
      var stats = CalculateStats(issues);
      // Same rule as the controller action provider: no matching issues gives a null tooltip.
      return stats.IssuesCount != 0
        ? string.Format(Strings.Tooltip_AspHandlerDurationIssue_Template,
          UnitPresenter.Duration(stats.MaxDuration, true),
          UnitPresenter.Duration(stats.TotalDuration, true),
          Strings.Choice(Strings.Issue_Plural, stats.IssuesCount))
        : null;
    }

    private IssuesStats CalculateStats(IEnumerable<Issue> issues)
    {
      return issues
        .OfType<Issue<EmptyIssuePayload, DurationOccurrencePayload>>()
        .Aggregate(new IssuesStats(),
          (stats, issue) => new IssuesStats
          {
            TotalDuration = stats.TotalDuration + issue.LastConcreteOccurrence.Payload.TotalDuration,
            MaxDuration = issue.LastConcreteOccurrence.Payload.MaxDuration > stats.MaxDuration ? issue.LastConcreteOccurrence.Payload.MaxDuration : stats.MaxDuration,
            IssuesCount = stats.IssuesCount + 1
          });
    }
  }
}
