// Stands in for the IDE AI assistant's printing and costing of a syntax tree node: its text, with the caret marker where the caret is.
using System.Text;
using JetBrains.ReSharper.Feature.Services.AI.Explain;
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Feature.Services.AI.CodeSetsProviding;

public static class CodeSetsTreeNodeEx
{
  public static void Print(this ITreeNode treeNode, StringBuilder printer, CodeSetsGraph graph, CodeSetNode node, CodeSetsGraphPrintingInfo printingInfo)
  {
    var text = treeNode.GetText();
    var caret = printingInfo.CaretOffset - treeNode.GetTreeStartOffset();
    if (treeNode.GetContainingFile() == printingInfo.CaretFile && caret >= 0 && caret <= text.Length)
      text = text.Insert(caret, printingInfo.CaretMarker);
    printer.Append(text);
  }

  public static int GetCost(this ITreeNode treeNode, ICodeSetNodesFactory factory, IChatTokenCounter tokenCounter) =>
    tokenCounter.CountTokens(treeNode.GetText());
}
