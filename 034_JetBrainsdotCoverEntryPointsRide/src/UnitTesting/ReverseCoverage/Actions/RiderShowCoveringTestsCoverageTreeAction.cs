/*
 * Adds the covering-tests command to the coverage tree by returning the test viewer held by the
 * active workspace presentation; the inherited action then uses that viewer to show the tests.
 */
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.ActionSystem.ActionsRevised.Menu;
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.ReverseCoverage;
using JetBrains.dotCover.EntryPoints.Legacy.Workspaces.Model;
using JetBrains.dotCover.Resources;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.UnitTesting.ReverseCoverage.Actions
{
  [Action(typeof(Strings), "ShowCoveringTestsActionText")]
  internal class RiderShowCoveringTestsCoverageTreeAction : ShowCoveringTestsCoverageTreeActionBase
  {
    protected override TestViewerBase GetTestViewer(IDataContext context)
    {
      // Yields null when the context has no active workspace presentation.
      return DataContextExtension.TryGetActiveWorkspacePresentation(context)?.GetComponent<TestViewerBase>();
    }
  }
}
