// Stands in for the coverage engine's statement counts of a snapshot's coverage tree.
using System.Threading.Tasks;
using JetBrains.DataFlow;
using JetBrains.dotCover.Workspace.Contract.CoverageAnalysis;
using JetBrains.dotCover.Workspace.Contract.CoverageTree;

namespace JetBrains.dotCover.EntryPoints.Legacy.CoverageTree.Model.Interface;

public interface ICoverageDetailsProvider
{
  ISimpleSignal DetailsChanged { get; }

  Task<CoverageDetails> GetRootDetails();

  Task<CoverageDetails[]> GetChildDetails(CoverageNodeId id);
}
