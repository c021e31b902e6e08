// Stands in for the IDE's syntax tree node of a parse error.

namespace JetBrains.ReSharper.Psi.Tree;

public interface IErrorElement : ITreeNode
{
}
