// The coverage workspace whose view has the focus in the frontend, handed to an action.

namespace JetBrains.Rider.Model
{
  public class RdDotCoverFocusedWorkspaceDataConstant : RdDataConstant
  {
    public RdDotCoverFocusedWorkspaceDataConstant(string workspaceId) => WorkspaceId = workspaceId;

    public string WorkspaceId { get; }
  }
}
