// Stands in for the IDE AI assistant's check of code to insert at a place, which also formats it.
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Feature.Services.AI.CodeCompletion.Insertion;

public interface IInsertionChecker
{
  CompletionResult CheckAndFormat(string codeToInsert, TreeOffset treeOffset, ITreeNode tokenNode, out string formattedCode);
}
