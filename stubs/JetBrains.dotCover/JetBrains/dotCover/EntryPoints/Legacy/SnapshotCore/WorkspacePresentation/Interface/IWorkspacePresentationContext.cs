// Stands in for the coverage engine's services handed to a workspace's presentation by the IDE.

namespace JetBrains.dotCover.EntryPoints.Legacy.SnapshotCore.WorkspacePresentation.Interface;

public interface IWorkspacePresentationContext
{
  T GetValue<T>() where T : class;
}
