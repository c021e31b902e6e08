// Stands in for the profiler libraries' builder of a snapshot's namespace tree, which hands the tree to work once built.
using System;

namespace JetBrains.DotTrace.Features.NamespaceTree;

public interface INamespaceTreeBuildingManager
{
  void ExecuteWithNamespaceTree(Action<ISnapshotNamespaceTree> action);
}
