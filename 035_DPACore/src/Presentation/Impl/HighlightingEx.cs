using System.Collections.Generic;
using System.Linq;
using DPA.Core.Model;
using DPA.Core.PsiComponents;

namespace DPA.Core.Presentation.Impl
{
  public static class HighlightingEx
  {
    /// <summary>
    /// The active issues through the frames of a highlighting, each once.
    /// </summary>
    public static List<Issue> CollectIssues(FrameInfosHighlighting highlighting, FrameAggregator frameAggregator) =>
      frameAggregator.Issues(highlighting.FrameInfos.Select(frame => frame.Id))
        .GroupBy(issue => issue.IssueId).Select(group => group.First()).ToList();
  }
}
