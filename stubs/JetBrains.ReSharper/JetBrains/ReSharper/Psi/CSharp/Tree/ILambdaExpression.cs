// Stands in for the IDE's C# syntax tree lambda expression.
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Psi.CSharp.Tree;

public interface ILambdaExpression : IDeclaration
{
}
