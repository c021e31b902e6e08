// Stands in for the IDE AI assistant's graph of the code around a place: the nodes reached from start nodes within a cost, printed per file.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JetBrains.Application.Progress;
using JetBrains.ReSharper.Feature.Services.AI.Explain;
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Feature.Services.AI.CodeSetsProviding;

public class CodeSetsGraph
{
  private readonly Dictionary<ITreeNode, CodeSetNode> myNodes = new();

  public CodeSetsGraph(ICodeSetNodesFactory codeSetNodesFactory, IChatTokenCounter tokenCounter)
  {
    CodeSetNodesFactory = codeSetNodesFactory;
    TokenCounter = tokenCounter;
  }

  public ICodeSetNodesFactory CodeSetNodesFactory { get; }

  public IChatTokenCounter TokenCounter { get; }

  /// <summary>
  /// Adds the start nodes, then, breadth first up to the depth, the nodes they lead to (dependencies, children,
  /// declarations and, for the Containing scope, the containing node the factory models); a node that would take
  /// the total cost past maxCost is left out.
  /// </summary>
  public void Extend(GraphEdgesGetter edges, int maxCost, IEnumerable<ITreeNode> startNodes, IProgressIndicator? progress)
  {
    var cost = myNodes.Values.Sum(node => node.GetCost());
    var queue = new Queue<(ITreeNode TreeNode, int Depth)>(startNodes.Select(node => (node, 0)));
    while (queue.TryDequeue(out var next))
    {
      if (myNodes.ContainsKey(next.TreeNode) || CodeSetNodesFactory.CreateGraphNode(next.TreeNode, this) is not { } node || cost + node.GetCost() > maxCost)
        continue;
      myNodes.Add(next.TreeNode, node);
      cost += node.GetCost();
      if (next.Depth == edges.Depth)
        continue;
      var containing = edges.Scope == SearchScope.Containing ? next.TreeNode.GetContainingNode<ITreeNode>(CodeSetNodesFactory.CanCreateGraphNode) : null;
      foreach (var treeNode in node.GetRequiredDependencies().Concat(node.GetChildren(AccessFilter.All)).Concat(node.GetDeclarations()).Append(containing))
        if (treeNode != null)
          queue.Enqueue((treeNode, next.Depth + 1));
    }
  }

  /// <summary>
  /// One code set per file: the printed nodes that no other printed node contains, in text order.
  /// </summary>
  public IReadOnlyCollection<CodeSet> GetCodeSets(CodeSetsGraphPrintingInfo printingInfo)
  {
    bool Printed(ITreeNode treeNode) => myNodes.TryGetValue(treeNode, out var node) && !node.IsVirtualNode(out _);
    return myNodes.Values
      .Where(node => Printed(node.TreeNode) && node.TreeNode.GetContainingNode<ITreeNode>(Printed) == null && node.TreeNode.GetSourceFile() != null)
      .GroupBy(node => node.TreeNode.GetSourceFile()!)
      .Select(file =>
      {
        var printer = new StringBuilder();
        foreach (var node in file.OrderBy(node => node.TreeNode.GetTreeStartOffset().Offset))
          node.Print(printer.Append(printer.Length > 0 ? "\n" : ""), printingInfo);
        return new CodeSet(file.Key, printer.ToString());
      })
      .ToList();
  }
}
