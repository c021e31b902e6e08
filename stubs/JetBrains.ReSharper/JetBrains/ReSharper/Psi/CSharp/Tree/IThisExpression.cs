// Stands in for the IDE's syntax node of the C# this expression.

namespace JetBrains.ReSharper.Psi.CSharp.Tree;

public interface IThisExpression : ICSharpTreeNode
{
}
