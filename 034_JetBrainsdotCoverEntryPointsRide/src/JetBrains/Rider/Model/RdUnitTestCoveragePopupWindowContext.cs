// Where the frontend shows a covering tests popup opened from the coverage tree: by the node's id.
using JetBrains.Rider.Model.Popups;

namespace JetBrains.Rider.Model
{
  public class RdUnitTestCoveragePopupWindowContext : RdPopupWindowContextBase
  {
    public RdUnitTestCoveragePopupWindowContext(int coverageNodeId) => CoverageNodeId = coverageNodeId;

    public int CoverageNodeId { get; }
  }
}
