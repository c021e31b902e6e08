// Stands in for the IDE's pointer to a syntax tree node that survives reparses; the stand-in's trees don't change, so it holds the node.

namespace JetBrains.ReSharper.Psi.Tree;

public sealed class TreeNodePointer<T> where T : class, ITreeNode
{
  private readonly T myNode;

  public TreeNodePointer(T node) => myNode = node;

  public T? GetTreeNode() => myNode;
}
