// Stands in for the profiler libraries' namespace tree of a snapshot's functions.
using System.Collections.Generic;
using JetBrains.Common.Util.SignatureTree;

namespace JetBrains.DotTrace.Features.NamespaceTree;

public interface ISnapshotNamespaceTree
{
  /// <summary>The nodes with this full name; null when there are none.</summary>
  IEnumerable<INamespaceTreeNode>? GetNodes(string fullName);
}
