/*
 * Represents an HTML tag or Razor code node in the code-set graph, delegating printing and cost to
 * tree-node extension methods that use the graph and its token counter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JetBrains.DocumentModel;
using JetBrains.ReSharper.Feature.Services.AI.CodeSetsProviding;
using JetBrains.ReSharper.Feature.Services.AI.CSharp.CodeSetsProviding;
using JetBrains.ReSharper.Feature.Services.AI.Explain;
using JetBrains.ReSharper.Feature.Services.AI.Web.Utils;
using JetBrains.ReSharper.Psi.CSharp;
using JetBrains.ReSharper.Psi.CSharp.Tree;
using JetBrains.ReSharper.Psi.Razor;
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Feature.Services.AI.Web.Razor.CodeSetNodes;

public class RazorCodeSetNode(CodeSetsGraph graph, ITreeNode treeNode)
  : CodeSetNode(graph, treeNode)
{
  private readonly ITreeNode myTreeNode = treeNode;

  public override void Print(StringBuilder printer, CodeSetsGraphPrintingInfo printingInfo) =>
    myTreeNode.Print(printer, Graph, this, printingInfo);

  protected override int GetCost() =>
    myTreeNode.GetCost(Graph.CodeSetNodesFactory, Graph.TokenCounter);

  /// <summary>
  /// Dependencies come from the C# side. The node's range is translated into the C# tree, and every
  /// reference on the C# nodes there is resolved through the C# dependency lookup. If the
  /// translation fails, no declarations are returned.
  /// </summary>
  public override IEnumerable<ITreeNode> GetDeclarations()
  {
    if (!myTreeNode.TryTranslate(CSharpLanguage.Instance, out CodeRange cSharpCodeToExplain))
      return [];
    return cSharpCodeToExplain
      .OfType<ICSharpTreeNode>()
      .SelectMany(cSharpTreeNode => cSharpTreeNode
        .GetReferences()
        .SelectMany(reference => reference.GetDependenciesByCSharpReference()));
  }
}
