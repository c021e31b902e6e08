// Stands in for the coverage engine's reverse coverage: the tests that ran a coverage tree node's statements.
using System.Collections.Generic;
using System.Threading.Tasks;
using JetBrains.dotCover.Workspace.Contract.CoverageTree;
using JetBrains.dotCover.Workspace.Contract.UnitTesting;

namespace JetBrains.dotCover.Workspace.Contract.CoverageTreeReverseCoverage;

public interface ICoverageTreeReverseCoverageProvider
{
  Task<IEnumerable<UnitTestSessionTestId>> GetTestsCoveringNode(CoverageNodeId nodeId);
}
