// Stands in for the IDE's syntax tree node that opens a scope of local names (a block, a lambda's body).

namespace JetBrains.ReSharper.Psi.Tree;

public interface ILocalScope : ITreeNode
{
}
