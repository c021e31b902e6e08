// Stands in for the coverage engine's structure of a snapshot's coverage tree.
using System.Threading.Tasks;
using JetBrains.DataFlow;
using JetBrains.dotCover.Workspace.Contract.CoverageTree;

namespace JetBrains.dotCover.EntryPoints.Legacy.CoverageTree.Model.Interface;

public interface ICoverageTreeStructureProvider
{
  ISimpleSignal StructureChanged { get; }

  Task<NodeInfo> GetRootNodeInfo();

  Task<NodeInfo?> GetNodeInfo(CoverageNodeId id);

  Task<NodeInfo[]> GetChildInfos(CoverageNodeId id);

  Task<CoverageNodeId[]> GetParentIds(CoverageNodeId id);

  Task<int> GetEstimatedNodesCount();

  Task WhenCurrentModificationFinished();
}
