// Stands in for the coverage engine's action that shows the tests covering the coverage tree's selected node.
using System.Linq;
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.Actions;
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.dotCover.EntryPoints.Legacy.CoverageTree;
using JetBrains.dotCover.EntryPoints.Legacy.CoverageTree.Model.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.Workspaces.Model.Interface;
using JetBrains.ProjectModel;

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.ReverseCoverage;

public abstract class ShowCoveringTestsCoverageTreeActionBase : IExecutableAction
{
  public bool Update(IDataContext context, ActionPresentation presentation, DelegateUpdate nextUpdate) =>
    context.GetData(CoverageTreeDataConstant.SELECTED_NODES)?.Any() == true && GetTestViewer(context) != null;

  /// <summary>Shows the tests of the first selected node, named by its kind and name in the active snapshot.</summary>
  public void Execute(IDataContext context, DelegateExecute nextExecute)
  {
    var node = context.GetData(CoverageTreeDataConstant.SELECTED_NODES)?.FirstOrDefault();
    var viewer = GetTestViewer(context);
    if (node == null || viewer == null) return;
    var snapshot = context.TryGetSolution()?.TryGetComponent<IActiveWorkspaceTracker>()?.ActiveWorkspace.Value?.SnapshotContainer.Value;
    var info = snapshot?.GetComponent<ICoverageTreeStructureProvider>().GetNodeInfo(node).Result;
    viewer.ShowTestsInCoverageTree(new CoveredEntityInfo(info?.Kind?.ToString() ?? "", info?.FullPresentableName ?? ""), node, null!, null!);
  }

  protected abstract TestViewerBase GetTestViewer(IDataContext context);
}
