// Stands in for the coverage engine's presentation of a workspace in the IDE.

namespace JetBrains.dotCover.EntryPoints.Legacy.SnapshotCore.WorkspacePresentation.Interface;

public interface IWorkspacePresentation
{
  T GetComponent<T>() where T : class;
}
