// Stands in for the IDE's syntax node of the C# base expression.

namespace JetBrains.ReSharper.Psi.CSharp.Tree;

public interface IBaseExpression : ICSharpTreeNode
{
}
