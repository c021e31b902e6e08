// Stands in for the coverage engine's requests to select a coverage tree node.
using JetBrains.Collections.Viewable;
using JetBrains.dotCover.Workspace.Contract.CoverageTree;

namespace JetBrains.dotCover.EntryPoints.Legacy.CoverageTree.Presenters.Interface;

public interface ICoverageNodesSelector
{
  ISource<CoverageNodeId> SelectCoverageNodeRequested { get; }
}
