// Stands in for the IDE AI assistant's range of syntax tree nodes: the tokens from the first node's first to the last node's last.
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Feature.Services.AI.Explain;

public readonly struct CodeRange : IEnumerable<ITreeNode>
{
  public CodeRange(ITreeNode firstNode, ITreeNode lastNode)
  {
    FirstNode = firstNode;
    LastNode = lastNode;
  }

  public ITreeNode FirstNode { get; }

  public ITreeNode LastNode { get; }

  /// <summary>
  /// The lowest node that holds both ends; none for nodes of different trees.
  /// </summary>
  public bool TryFindLca([NotNullWhen(true)] out ITreeNode? lca)
  {
    var firstAncestors = new HashSet<ITreeNode>();
    for (var node = FirstNode; node != null; node = node.Parent)
      firstAncestors.Add(node);
    lca = LastNode?.GetContainingNode<ITreeNode>(firstAncestors.Contains, true);
    return lca != null;
  }

  public IEnumerator<ITreeNode> GetEnumerator()
  {
    if (FirstNode == null)
      yield break;
    var last = LastNode.GetLastTokenIn();
    for (var token = FirstNode.FindFirstTokenIn(); token != null; token = token.GetNextToken())
    {
      yield return token;
      if (token == last)
        yield break;
    }
  }

  IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
