/*
 * Represents a C# tree node inside a Razor file as a virtual code-set node that stands for its
 * enclosing Razor construct, which becomes its only child, its only required dependency and its
 * containing node. The node itself prints nothing and costs zero.
 */
using System.Collections.Generic;
using System.Text;
using JetBrains.DocumentModel;
using JetBrains.ReSharper.Feature.Services.AI.CodeSetsProviding;
using JetBrains.ReSharper.Feature.Services.AI.Explain;
using JetBrains.ReSharper.Feature.Services.AI.Web.Utils;
using JetBrains.ReSharper.Psi.Razor;
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Feature.Services.AI.Web.Razor.CodeSetNodes;

public class RazorCSharpCodeSetNode : CodeSetNode
{
  /// <summary>
  /// Stays null when translation into Razor or the lowest-common-ancestor lookup fails, and then
  /// the node has no children and no dependencies.
  /// </summary>
  private readonly ITreeNode? myRazorStatement;

  public RazorCSharpCodeSetNode(CodeSetsGraph graph, ITreeNode treeNode) : base(graph, treeNode)
  {
    // The node's range is mapped into the Razor tree, the lowest common ancestor of that range is
    // taken, and the search climbs from it, including the ancestor itself, to the nearest node the
    // graph's factory can wrap.
    if (treeNode.TryTranslate(RazorLanguage.Instance, out CodeRange razorCodeRange)
        && razorCodeRange.TryFindLca(out ITreeNode? lca))
      myRazorStatement = lca.GetContainingNode<ITreeNode>(
        nodeType => graph.CodeSetNodesFactory.CanCreateGraphNode(nodeType), true);
  }

  public override void Print(StringBuilder printer, CodeSetsGraphPrintingInfo printingInfo)
  {
  }

  protected override int GetCost() => 0;

  public override IEnumerable<ITreeNode> GetChildren(AccessFilter accessFilter)
  {
    if (myRazorStatement is not null)
      yield return myRazorStatement;
  }

  protected override IEnumerable<ITreeNode> GetRequiredDependencies()
  {
    if (myRazorStatement is not null)
      yield return myRazorStatement;
  }

  public override bool IsVirtualNode(out ITreeNode? containingNode)
  {
    containingNode = myRazorStatement;
    return true;
  }
}
