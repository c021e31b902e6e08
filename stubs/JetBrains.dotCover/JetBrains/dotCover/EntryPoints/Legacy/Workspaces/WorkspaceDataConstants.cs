// Stands in for the coverage engine's keys of workspace data in a user action's context.
using JetBrains.Application.DataContext;
using JetBrains.dotCover.Workspace;

namespace JetBrains.dotCover.EntryPoints.Legacy.Workspaces;

public static class WorkspaceDataConstants
{
  public static readonly DataConstant<WorkspaceId> FocusedWorkspaceId = new("Workspaces.FocusedWorkspaceId");
}
