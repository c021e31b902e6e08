/*
 * Contract for updating the status bar with icons, a tooltip, a total issue count, separate
 * allocation, SQL and ASP issue counts, and a state value.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Rider.Model;

namespace JetBrains.DPA.Ide.Core.DpaSolutionScope
{
  public interface IStatusBarInfoPresenter
  {
    void SetStatusBar([NotNull] List<IconModel> icons, [NotNull] string tooltip,
      int issuesCount, int allocationIssuesCount, int sqlIssuesCount, int aspIssuesCount,
      StatusBarState statusBarState);
  }
}
