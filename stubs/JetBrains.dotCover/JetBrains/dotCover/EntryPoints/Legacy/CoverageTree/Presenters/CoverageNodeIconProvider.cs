// Stands in for the coverage engine's icons of coverage tree nodes, named after the node kind.
using JetBrains.Application;
using JetBrains.dotCover.Core.CoverageTree;
using JetBrains.dotCover.EntryPoints.Legacy.CoverageTree.Presenters.Interface;
using JetBrains.UI.Icons;

namespace JetBrains.dotCover.EntryPoints.Legacy.CoverageTree.Presenters;

[ShellComponent]
public class CoverageNodeIconProvider : ICoverageNodeIconProvider
{
  public IconId GetIcon(CoverageNodeKind kind, CoverageNodeModifier modifier) => new(kind.Name);
}
