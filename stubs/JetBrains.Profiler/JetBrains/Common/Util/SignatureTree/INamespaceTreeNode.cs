// Stands in for the profiler libraries' node of a snapshot's namespace tree: a namespace, type or function.
using System.Collections.Generic;
using JetBrains.Common.Util.Metadata;

namespace JetBrains.Common.Util.SignatureTree;

public interface INamespaceTreeNode
{
  string Name { get; }

  /// <summary>Dotted from the root, nested types joined by '+'.</summary>
  string FullName { get; }

  /// <summary>Set for function nodes only.</summary>
  FunctionUIDm? Fuid { get; }

  IReadOnlyList<INamespaceTreeNode> Children { get; }
}
