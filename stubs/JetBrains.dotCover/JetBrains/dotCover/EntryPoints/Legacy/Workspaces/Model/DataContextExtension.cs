// Stands in for the coverage engine's lookup of the presentation of the workspace the IDE shows, from a user action's context.
using JetBrains.Application.DataContext;
using JetBrains.dotCover.EntryPoints.Legacy.SnapshotCore.WorkspacePresentation;
using JetBrains.dotCover.EntryPoints.Legacy.SnapshotCore.WorkspacePresentation.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.Workspaces.Model.Interface;
using JetBrains.ProjectModel;

namespace JetBrains.dotCover.EntryPoints.Legacy.Workspaces.Model;

public static class DataContextExtension
{
  /// <summary>Null without a solution, an active workspace or a presentation of it.</summary>
  public static IWorkspacePresentation? TryGetActiveWorkspacePresentation(IDataContext context)
  {
    var solution = context.TryGetSolution();
    var workspace = solution?.TryGetComponent<IActiveWorkspaceTracker>()?.ActiveWorkspace.Value;
    return workspace == null ? null : solution!.TryGetComponent<WorkspacePresentationFactory>()?.TryGetPresentation(workspace);
  }
}
