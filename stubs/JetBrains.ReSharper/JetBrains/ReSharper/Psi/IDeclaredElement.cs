// Stands in for the IDE code model's declared element (a type, member or lambda of the solution).
namespace JetBrains.ReSharper.Psi;

public interface IDeclaredElement
{
  string ShortName { get; }

  System.Collections.Generic.IList<Tree.IDeclaration> GetDeclarations() => [];
}
