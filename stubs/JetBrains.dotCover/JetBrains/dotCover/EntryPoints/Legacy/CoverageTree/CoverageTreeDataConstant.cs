// Stands in for the coverage engine's keys of coverage tree data in a user action's context.
using System.Collections.Generic;
using JetBrains.Application.DataContext;
using JetBrains.dotCover.Workspace.Contract.CoverageTree;

namespace JetBrains.dotCover.EntryPoints.Legacy.CoverageTree;

public static class CoverageTreeDataConstant
{
  public static readonly DataConstant<IEnumerable<CoverageNodeId>> SELECTED_NODES = new("CoverageTree.SelectedNodes");
}
