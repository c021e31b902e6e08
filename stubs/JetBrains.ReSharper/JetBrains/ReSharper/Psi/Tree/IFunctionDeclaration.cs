// Stands in for the IDE syntax tree's method, constructor or accessor declaration.
namespace JetBrains.ReSharper.Psi.Tree;

public interface IFunctionDeclaration : IDeclaration
{
}
