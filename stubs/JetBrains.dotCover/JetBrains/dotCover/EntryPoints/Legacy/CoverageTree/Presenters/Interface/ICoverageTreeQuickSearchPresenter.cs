// Stands in for the coverage engine's quick search in a coverage tree.
using System.Collections.Generic;
using System.Threading.Tasks;
using JetBrains.dotCover.Workspace.Contract.CoverageTree;

namespace JetBrains.dotCover.EntryPoints.Legacy.CoverageTree.Presenters.Interface;

public interface ICoverageTreeQuickSearchPresenter
{
  Task<bool> PrepareQuickSearch(string query);

  Task<bool> RepeatQuickSearch();

  bool NodeMatchesQuickSearch(CoverageNodeId id);

  bool NodeHasQuickSearchMatchingChildren(CoverageNodeId id);

  IEnumerable<QuickSearchMatch> GetQuickSearchHighlightings(CoverageNodeId id, string presentableName);
}
