// Stands in for the coverage engine's id of a node of the coverage tree.

namespace JetBrains.dotCover.Workspace.Contract.CoverageTree;

public sealed record CoverageNodeId(int Value)
{
  public override string ToString() => Value.ToString();
}
