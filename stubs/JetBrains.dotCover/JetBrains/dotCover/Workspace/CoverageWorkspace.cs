// Stands in for the coverage engine's workspace of a solution's unit test coverage: its snapshot, built from the per-line hits of the covered runs.
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application.Components;
using JetBrains.DataFlow;
using JetBrains.dotCover.Core.ComponentContainers;
using JetBrains.Lifetimes;

namespace JetBrains.dotCover.Workspace;

public class CoverageWorkspace : IWorkspace
{
  private readonly Dictionary<System.Type, object> myComponents = new();

  public CoverageWorkspace(Lifetime lifetime, WorkspaceId id)
  {
    Lifetime = lifetime;
    Id = id;
    myComponents[typeof(WorkspaceId)] = id;
  }

  public WorkspaceId Id { get; }

  public Lifetime Lifetime { get; }

  public IProperty<IReadOnlySimpleContainer> SnapshotContainer { get; } = new Property<IReadOnlySimpleContainer>("SnapshotContainer", null!);

  /// <summary>
  /// Builds the snapshot from the hits, leaving out the excluded assemblies, and makes it current.
  /// </summary>
  public CoverageSnapshot LoadSnapshot(IEnumerable<LineHits> lines, IEnumerable<string> excludedAssemblies)
  {
    var snapshot = new CoverageSnapshot(lines, excludedAssemblies);
    var container = new ComponentContainer(Lifetime).Register(snapshot);
    SnapshotContainer.Value = new SimpleContainer(container);
    return snapshot;
  }

  public T GetComponent<T>() where T : class => myComponents.TryGetValue(typeof(T), out var component) ? (T) component : null!;
}
