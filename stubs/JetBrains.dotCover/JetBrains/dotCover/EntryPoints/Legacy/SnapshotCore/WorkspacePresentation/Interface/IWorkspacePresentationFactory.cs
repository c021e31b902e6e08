// Stands in for the coverage engine's factory of workspace presentations.
using JetBrains.dotCover.Workspace;
using JetBrains.Lifetimes;

namespace JetBrains.dotCover.EntryPoints.Legacy.SnapshotCore.WorkspacePresentation.Interface;

public interface IWorkspacePresentationFactory
{
  /// <summary>
  /// The services are the IDE's, handed to the presentation's components.
  /// </summary>
  IWorkspacePresentation CreatePresentation(Lifetime lifetime, IWorkspace workspace, object[] services);
}
