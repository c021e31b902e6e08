// Stands in for the coverage engine's services handed to a workspace's presentation: those of its container and the IDE's above it.
using JetBrains.Application.Components;
using JetBrains.dotCover.EntryPoints.Legacy.SnapshotCore.WorkspacePresentation.Interface;

namespace JetBrains.dotCover.EntryPoints.Legacy.SnapshotCore.WorkspacePresentation;

public sealed class WorkspacePresentationContext : IWorkspacePresentationContext
{
  private readonly ComponentContainer myContainer;

  public WorkspacePresentationContext(ComponentContainer container) => myContainer = container;

  public T GetValue<T>() where T : class => myContainer.GetComponent<T>();
}
