// Stands in for the IDE's syntax tree helpers for ranges, common parents, scopes and references.
using System.Collections.Generic;
using System.Linq;
using JetBrains.ReSharper.Psi.CSharp.Tree;
using JetBrains.ReSharper.Psi.Resolve;

namespace JetBrains.ReSharper.Psi.Tree;

public static class TreeNodeRangeEx
{
  public static T? GetContainingNode<T>(this ITreeNode node, bool returnThis) where T : class, ITreeNode => node.GetContainingNode<T>(null, returnThis);

  public static T? GetContainingScope<T>(this ITreeNode node, bool returnThis) where T : class, ITreeNode => node.GetContainingNode<T>(null, returnThis);

  public static TreeTextRange GetTreeTextRange(this ITreeNode node)
  {
    var start = node.GetTreeStartOffset();
    return new TreeTextRange(start, start + node.GetTextLength());
  }

  /// <summary>True when the node is this one or below it.</summary>
  public static bool Contains(this ITreeNode node, ITreeNode? other)
  {
    for (var current = other; current != null; current = current.Parent)
      if (current == node)
        return true;
    return false;
  }

  /// <summary>The lowest node holding both.</summary>
  public static ITreeNode? FindCommonParent(this ITreeNode node, ITreeNode other)
  {
    for (var current = node; current != null; current = current.Parent)
      if (current.Contains(other))
        return current;
    return null;
  }

  /// <summary>The references the node makes itself (C# nodes only).</summary>
  public static IReadOnlyList<IReference> GetFirstClassReferences(this ITreeNode node) =>
    node is ICSharpTreeNode cs ? cs.GetReferences().ToList() : [];
}
