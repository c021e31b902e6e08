// Stands in for the coverage engine's modifiers of a coverage tree node.
using System;

namespace JetBrains.dotCover.Core.CoverageTree;

[Flags]
public enum CoverageNodeModifier
{
  None = 0,
  Private = 1,
  Protected = 2,
  Internal = 4,
  ProtectedInternal = 8,
  Static = 16
}
