// Stands in for the IDE's C# syntax tree property declaration.
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Psi.CSharp.Tree;

public interface IPropertyDeclaration : IDeclaration
{
}
