// Stands in for the IDE's syntax node of a C# declaration.
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Psi.CSharp.Tree;

public interface ICSharpDeclaration : ICSharpTreeNode, IDeclaration
{
}
