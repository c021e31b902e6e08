// Stands in for the coverage engine's tracker of the workspace the IDE shows.
using JetBrains.DataFlow;
using JetBrains.dotCover.Workspace;
using JetBrains.ProjectModel;

namespace JetBrains.dotCover.EntryPoints.Legacy.Workspaces.Model.Interface;

[SolutionComponent]
public class ActiveWorkspaceTracker : IActiveWorkspaceTracker
{
  public IProperty<IWorkspace> ActiveWorkspace { get; } = new Property<IWorkspace>("ActiveWorkspace", null!);
}
