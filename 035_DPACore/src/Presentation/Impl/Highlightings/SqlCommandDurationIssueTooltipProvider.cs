using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.UI.RichText;
using DPA.Core.Model;
using DPA.Core.Model.Issues;
using DPA.Core.Resources;

namespace DPA.Core.Presentation.Impl.Highlightings
{
  /// <summary>
  /// Longest and total durations of the issues' last occurrences; other issues are skipped.
  /// </summary>
  [UsedImplicitly]
  public class SqlCommandDurationIssueTooltipProvider : IIssueTooltipProvider
  {
    public RichText GetTooltip(IEnumerable<Issue> issues) =>
      AspViewComponentDurationIssueTooltipProvider.GetTooltip<SqlCommandTextIssuePayload>(issues,
        Strings.Tooltip_SqlCommandDurationIssue_Template);
  }
}
