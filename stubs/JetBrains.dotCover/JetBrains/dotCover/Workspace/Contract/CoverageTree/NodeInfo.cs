// Stands in for the coverage engine's description of a coverage tree node.
using JetBrains.dotCover.Core.CoverageTree;

namespace JetBrains.dotCover.Workspace.Contract.CoverageTree;

public sealed class NodeInfo
{
  public NodeInfo(CoverageNodeId id, string fullPresentableName, CoverageNodeKind? kind, CoverageNodeModifier modifier, bool hasChildren)
  {
    Id = id;
    FullPresentableName = fullPresentableName;
    Kind = kind;
    Modifier = modifier;
    HasChildren = hasChildren;
  }

  public CoverageNodeId Id { get; }

  public string FullPresentableName { get; }

  public CoverageNodeKind? Kind { get; }

  public CoverageNodeModifier Modifier { get; }

  public bool HasChildren { get; }
}
