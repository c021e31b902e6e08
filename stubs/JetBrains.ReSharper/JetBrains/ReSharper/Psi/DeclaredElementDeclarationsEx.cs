// Stands in for the IDE's helper that gives a declared element's one declaration of a kind.
using System.Linq;
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Psi;

public static class DeclaredElementDeclarationsEx
{
  public static T? GetSingleDeclaration<T>(this IDeclaredElement element) where T : class, IDeclaration =>
    element.GetDeclarations().OfType<T>().SingleOrDefault();
}
