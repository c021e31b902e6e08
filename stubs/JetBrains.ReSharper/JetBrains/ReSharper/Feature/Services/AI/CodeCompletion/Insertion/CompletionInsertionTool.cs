// Stands in for the IDE AI assistant's insertion tool: hands the reply's code to the checker.
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Feature.Services.AI.CodeCompletion.Insertion;

public static class CompletionInsertionTool
{
  public static CompletionResult CheckAndFormat(string codeToInsert, ITreeNode tokenNode, TreeOffset treeOffset, IInsertionChecker checker, out string textToInsert) =>
    checker.CheckAndFormat(codeToInsert, treeOffset, tokenNode, out textToInsert);
}
