// Stands in for the IDE's syntax node of a C# local function.

namespace JetBrains.ReSharper.Psi.CSharp.Tree;

public interface ILocalFunctionDeclaration : ICSharpDeclaration
{
}
