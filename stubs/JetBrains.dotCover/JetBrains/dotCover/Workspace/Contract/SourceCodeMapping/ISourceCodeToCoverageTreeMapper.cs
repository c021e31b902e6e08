// Stands in for the coverage engine's lookup of the coverage tree node of a declaration in source code.
using System.Threading.Tasks;
using JetBrains.dotCover.Workspace.Contract.CoverageTree;

namespace JetBrains.dotCover.Workspace.Contract.SourceCodeMapping;

public interface ISourceCodeToCoverageTreeMapper
{
  /// <summary>Null when the snapshot has no node for the declaration.</summary>
  Task<CoverageNodeId?> TryFindCoverageNode(SourceCodeInfo sourceCodeInfo);
}
