// Stands in for the coverage engine's workspace: the coverage data of a solution and its snapshot.
using System;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.dotCover.Core.ComponentContainers;

namespace JetBrains.dotCover.Workspace;

public interface IWorkspace
{
  WorkspaceId Id { get; }

  Lifetime Lifetime { get; }

  /// <summary>
  /// The components of the current snapshot; null while there is none.
  /// </summary>
  IProperty<IReadOnlySimpleContainer> SnapshotContainer { get; }

  T GetComponent<T>() where T : class;
}
