// Stands in for the IDE AI assistant's node of the code graph: a syntax tree node, its cost in tokens, its text and the nodes it leads to.
using System.Collections.Generic;
using System.Text;
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Feature.Services.AI.CodeSetsProviding;

public abstract class CodeSetNode
{
  protected CodeSetNode(CodeSetsGraph graph, ITreeNode treeNode)
  {
    Graph = graph;
    TreeNode = treeNode;
  }

  public CodeSetsGraph Graph { get; }

  public ITreeNode TreeNode { get; }

  public abstract void Print(StringBuilder printer, CodeSetsGraphPrintingInfo printingInfo);

  protected internal abstract int GetCost();

  public virtual IEnumerable<ITreeNode> GetChildren(AccessFilter accessFilter) => [];

  protected internal virtual IEnumerable<ITreeNode> GetRequiredDependencies() => [];

  public virtual IEnumerable<ITreeNode> GetDeclarations() => [];

  /// <summary>
  /// A virtual node prints nothing itself; containingNode is the node that prints it.
  /// </summary>
  public virtual bool IsVirtualNode(out ITreeNode? containingNode)
  {
    containingNode = null;
    return false;
  }
}
