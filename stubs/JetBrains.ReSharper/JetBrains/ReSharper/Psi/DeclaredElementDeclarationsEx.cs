// Stands in for the IDE's helpers that give a declared element's declarations: the one of a kind, those in a file.
using System.Linq;
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Psi;

public static class DeclaredElementDeclarationsEx
{
  public static T? GetSingleDeclaration<T>(this IDeclaredElement element) where T : class, IDeclaration =>
    element.GetDeclarations().OfType<T>().SingleOrDefault();

  public static System.Collections.Generic.IEnumerable<IDeclaration> GetDeclarationsIn(this IDeclaredElement element, IPsiSourceFile sourceFile) =>
    element.GetDeclarations().Where(declaration => declaration.GetSourceFile() == sourceFile);
}
