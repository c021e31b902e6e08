/*
 * Treats a Razor namespace import as a code-set node that reports no declarations, so the graph
 * pulls in no dependencies through it.
 */
using System.Collections.Generic;
using JetBrains.ReSharper.Feature.Services.AI.CodeSetsProviding;
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Feature.Services.AI.Web.Razor.CodeSetNodes;

public class RazorNamespaceImportCodeSetNode(CodeSetsGraph graph, ITreeNode treeNode)
  : RazorCodeSetNode(graph, treeNode)
{
  public override IEnumerable<ITreeNode> GetDeclarations()
  {
    yield break;
  }
}
