// Stands in for the IDE syntax tree's declaration node.
namespace JetBrains.ReSharper.Psi.Tree;

public interface IDeclaration : ITreeNode
{
  IDeclaredElement? DeclaredElement { get; }

  /// <summary>The range of the declared name; the whole declaration where the tree doesn't tell.</summary>
  DocumentModel.DocumentRange GetNameRange() => this.GetDocumentRange();

  DocumentModel.DocumentRange GetNameDocumentRange() => GetNameRange();
}
