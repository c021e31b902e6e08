// The coverage tree nodes the frontend is to select: the node and its parents.
using System.Collections.Generic;

namespace JetBrains.Rider.Model
{
  public sealed record RdDotCoverCoverageTreeSelectArgs(List<int> NodeIds, bool Focus);
}
