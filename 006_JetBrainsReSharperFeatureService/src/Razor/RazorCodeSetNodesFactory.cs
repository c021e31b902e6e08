/*
 * Maps Razor tree nodes to code-set graph nodes. Both public methods share one lookup, which
 * returns a constructor delegate or null.
 */
using System;
using JetBrains.Application;
using JetBrains.Application.Parts;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.AI.CodeSetsProviding;
using JetBrains.ReSharper.Feature.Services.AI.Web.Razor.CodeSetNodes;
using JetBrains.ReSharper.Psi.CSharp.Tree;
using JetBrains.ReSharper.Psi.Html.Tree;
using JetBrains.ReSharper.Psi.Razor.Tree;
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Feature.Services.AI.Web.Razor;

[ShellComponent(Instantiation.DemandAnyThreadSafe)]
public class RazorCodeSetNodesFactory : ICodeSetNodesFactory
{
  public CodeSetNode? CreateGraphNode(ITreeNode treeNode, CodeSetsGraph graph) =>
    GetGraphNodeFunc(treeNode)?.Invoke(graph);

  public bool CanCreateGraphNode(ITreeNode treeNode) =>
    GetGraphNodeFunc(treeNode) != null;

  /// <summary>
  /// Nodes outside Razor source files, including ones with no source file, get null. Arms are tried
  /// in order: the file, namespace imports, HTML tags or Razor code, then any embedded C# node.
  /// Every other node kind gets null.
  /// </summary>
  private static Func<CodeSetsGraph, CodeSetNode>? GetGraphNodeFunc(ITreeNode treeNode) =>
    treeNode.GetSourceFile()?.LanguageType is not RazorProjectFileType
      ? null
      : treeNode switch
      {
        IRazorFile => graph => new RazorFileCodeSetNode(graph, treeNode),
        IRazorNamespaceImport => graph => new RazorNamespaceImportCodeSetNode(graph, treeNode),
        IHtmlTag or IRazorCode => graph => new RazorCodeSetNode(graph, treeNode),
        ICSharpTreeNode => graph => new RazorCSharpCodeSetNode(graph, treeNode),
        _ => null,
      };
}
