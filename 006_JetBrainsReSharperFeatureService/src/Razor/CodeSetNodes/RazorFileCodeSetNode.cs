/*
 * Treats a whole Razor file as a code-set node that prints and costs like its base but reports no
 * declarations, so none are pulled in.
 */
using System.Collections.Generic;
using JetBrains.ReSharper.Feature.Services.AI.CodeSetsProviding;
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Feature.Services.AI.Web.Razor.CodeSetNodes;

public class RazorFileCodeSetNode(CodeSetsGraph graph, ITreeNode treeNode)
  : RazorCodeSetNode(graph, treeNode)
{
  public override IEnumerable<ITreeNode> GetDeclarations()
  {
    yield break;
  }
}
