// The coverage workspace whose view had the focus when the frontend invoked an action.

namespace JetBrains.Rider.Model
{
  public class RdDotCoverFocusedWorkspaceActionTimestamp : ActionTimestampModel
  {
    public RdDotCoverFocusedWorkspaceActionTimestamp(string workspaceId) => WorkspaceId = workspaceId;

    public string WorkspaceId { get; }
  }
}
