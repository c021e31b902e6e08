using System.Collections.Generic;

namespace JetBrains.Rider.Model
{
  /// <summary>
  /// What the frontend's status bar indicator shows: its icons, tooltip, the issue counts in all and by kind, and its state.
  /// </summary>
  public sealed class StatusBarInfo
  {
    public StatusBarInfo(List<IconModel> icons, string tooltip, int issuesCount, int allocationIssuesCount, int sqlIssuesCount,
      int aspIssuesCount, StatusBarState state)
    {
      Icons = icons;
      Tooltip = tooltip;
      IssuesCount = issuesCount;
      AllocationIssuesCount = allocationIssuesCount;
      SqlIssuesCount = sqlIssuesCount;
      AspIssuesCount = aspIssuesCount;
      State = state;
    }

    public List<IconModel> Icons { get; }
    public string Tooltip { get; }
    public int IssuesCount { get; }
    public int AllocationIssuesCount { get; }
    public int SqlIssuesCount { get; }
    public int AspIssuesCount { get; }
    public StatusBarState State { get; }
  }
}
