// Stands in for the coverage engine's presentations of workspaces: for each snapshot, a container with the snapshot, the IDE's services and the components marked for snapshot presentation.
using System.Linq;
using JetBrains.Application.Components;
using JetBrains.DataFlow;
using JetBrains.dotCover.Core.ComponentContainers;
using JetBrains.dotCover.EntryPoints.Legacy.SnapshotCore.Presenters.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.SnapshotCore.WorkspacePresentation.Interface;
using JetBrains.dotCover.Workspace;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;

namespace JetBrains.dotCover.EntryPoints.Legacy.SnapshotCore.WorkspacePresentation;

/// <summary>
/// Keeps one presentation per workspace id until its lifetime ends. Each time the workspace's
/// snapshot is set, a child container is composed and published in SnapshotPresentationContainer,
/// which is reset to null when that snapshot ends. After that, GetComponent throws for any type the
/// presentation itself is not.
/// </summary>
[SolutionComponent]
public class WorkspacePresentationFactory : IWorkspacePresentationFactory
{
  private readonly ComponentCatalog myCatalog;
  private readonly ComponentContainer myParent;

  public WorkspacePresentationFactory(ComponentCatalog catalog, ComponentContainer parent)
  {
    myCatalog = catalog;
    myParent = parent;
  }

  private readonly System.Collections.Generic.Dictionary<WorkspaceId, IWorkspacePresentation> myPresentations = new();

  public IWorkspacePresentation CreatePresentation(Lifetime lifetime, IWorkspace workspace, object[] services)
  {
    var presentation = new Presentation(this, lifetime, workspace, services);
    lock (myPresentations) myPresentations[workspace.Id] = presentation;
    lifetime.OnTermination(() =>
    {
      lock (myPresentations) myPresentations.Remove(workspace.Id);
    });
    return presentation;
  }

  /// <summary>The presentation of the workspace while it lasts, else null.</summary>
  public IWorkspacePresentation? TryGetPresentation(IWorkspace workspace)
  {
    lock (myPresentations) return myPresentations.TryGetValue(workspace.Id, out var presentation) ? presentation : null;
  }

  private sealed class Presentation : IWorkspacePresentation, ISnapshotPresentationProvider
  {
    public Presentation(WorkspacePresentationFactory factory, Lifetime lifetime, IWorkspace workspace, object[] services)
    {
      SnapshotPresentationContainer = new Property<IReadOnlySimpleContainer>("SnapshotPresentationContainer", null!);
      workspace.SnapshotContainer.WhenNotNull(lifetime, (snapshotLifetime, snapshot) =>
      {
        var container = new ComponentContainer(snapshotLifetime, factory.myParent);
        container.Register(snapshot.GetComponent<CoverageSnapshot>());
        foreach (var service in services.Where(s => s != null)) container.Register(service);
        container.Register(new WorkspacePresentationContext(container));
        container.Register(factory.myCatalog.ComponentsMarkedWith(typeof(SnapshotPresentationComponentAttribute))).Compose();
        SnapshotPresentationContainer.Value = new SimpleContainer(container);
        snapshotLifetime.OnTermination(() => SnapshotPresentationContainer.Value = null!);
      });
    }

    public IProperty<IReadOnlySimpleContainer> SnapshotPresentationContainer { get; }

    /// <summary>The presentation itself, or a component of its current snapshot's presentation.</summary>
    public T GetComponent<T>() where T : class => this as T ?? SnapshotPresentationContainer.Value?.GetComponent<T>() ?? throw new System.InvalidOperationException($"No component of type {typeof(T)}");
  }
}
