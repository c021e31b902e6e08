// Stands in for the coverage engine's tracker of the workspace the IDE shows.
using JetBrains.DataFlow;
using JetBrains.dotCover.Workspace;

namespace JetBrains.dotCover.EntryPoints.Legacy.Workspaces.Model.Interface;

public interface IActiveWorkspaceTracker
{
  IProperty<IWorkspace> ActiveWorkspace { get; }
}
