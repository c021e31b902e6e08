// Stands in for the IDE syntax tree's declaration node.
namespace JetBrains.ReSharper.Psi.Tree;

public interface IDeclaration : ITreeNode
{
  IDeclaredElement? DeclaredElement { get; }
}
