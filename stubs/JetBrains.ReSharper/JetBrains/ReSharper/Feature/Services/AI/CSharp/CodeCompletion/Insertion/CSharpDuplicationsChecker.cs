// Stands in for the IDE AI assistant's check that inserted C# repeats code already in the declaration.
using System.Linq;
using JetBrains.ReSharper.Feature.Services.AI.Explain;
using JetBrains.ReSharper.Psi.CSharp.Tree;
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Feature.Services.AI.CSharp.CodeCompletion.Insertion;

public static class CSharpDuplicationsChecker
{
  public static bool HasDuplications(IClassLikeDeclaration declaration, ITreeNode firstNode, ITreeNode lastNode)
  {
    var inserted = string.Concat(new CodeRange(firstNode, lastNode).Select(node => node.GetText())).Trim();
    var text = declaration.GetText();
    return inserted.Length > 0 && text.IndexOf(inserted) != text.LastIndexOf(inserted);
  }
}
