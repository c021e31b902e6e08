/*
 * Publishes status bar data by replacing the model's StatusBarInfo with a new value built from all
 * arguments. Each call overwrites the whole previous state rather than merging with it.
 */
using System.Collections.Generic;
using JetBrains.DPA.Ide.Core.DpaSolutionScope;
using JetBrains.Rider.Model;

namespace JetBrains.DPA.Ide.Rider.DpaSolutionScope
{
   public class RiderStatusBarInfoPresenter : IStatusBarInfoPresenter
   {
      private readonly DpaModel myModel;

      public RiderStatusBarInfoPresenter(DpaModel model)
      {
         myModel = model;
      }

      public void SetStatusBar(List<IconModel> icons, string tooltip, int issuesCount, int allocationIssuesCount, int sqlIssuesCount, int aspIssuesCount,
         StatusBarState statusBarState)
      {
         myModel.StatusBarInfo.Value = new StatusBarInfo(icons, tooltip, issuesCount, allocationIssuesCount, sqlIssuesCount, aspIssuesCount, statusBarState);
      }
   }
}
