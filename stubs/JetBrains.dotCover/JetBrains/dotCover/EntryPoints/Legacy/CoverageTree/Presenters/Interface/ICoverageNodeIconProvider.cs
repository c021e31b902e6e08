// Stands in for the coverage engine's icons of coverage tree nodes.
using JetBrains.dotCover.Core.CoverageTree;
using JetBrains.UI.Icons;

namespace JetBrains.dotCover.EntryPoints.Legacy.CoverageTree.Presenters.Interface;

public interface ICoverageNodeIconProvider
{
  IconId GetIcon(CoverageNodeKind kind, CoverageNodeModifier modifier);
}
