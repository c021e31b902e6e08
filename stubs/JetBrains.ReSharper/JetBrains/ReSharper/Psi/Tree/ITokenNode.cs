// Stands in for the IDE's leaf of a syntax tree.

namespace JetBrains.ReSharper.Psi.Tree;

public interface ITokenNode : ITreeNode
{
}
