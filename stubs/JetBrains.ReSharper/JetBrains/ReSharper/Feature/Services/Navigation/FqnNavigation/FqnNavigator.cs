// Stands in for the IDE's finder of a code element by its fully qualified name, over the solution's source files and their trees.
using System;
using System.Linq;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Psi;
using JetBrains.ReSharper.Psi.Files;
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Feature.Services.Navigation.FqnNavigation;

[SolutionComponent]
public class FqnNavigator
{
  private readonly ISolution mySolution;

  public FqnNavigator(ISolution solution) => mySolution = solution;

  /// <summary>
  /// The first declaration of the element, looked for first in the file at filePath, then in the other files; a type
  /// member's name is its type's name and its own, joined by '.'. The module name is not needed to tell them apart here.
  /// </summary>
  public (IDeclaredElement?, IPsiSourceFile?) GetDeclaredElement(Element element, string? filePath, string? moduleName)
  {
    var files = ((JetBrains.Application.Components.ComponentContainer)mySolution).GetComponents<IPsiSourceFile>()
      .OrderBy(file => string.Equals((file as IPsiSourceFileWithLocation)?.Location.FullPath, filePath, StringComparison.OrdinalIgnoreCase) ? 0 : 1);
    foreach (var file in files)
      if (file.GetPrimaryPsiFile() is { } tree)
        foreach (var declaration in tree.Descendants<IDeclaration>())
          if (declaration.DeclaredElement is { } declared && NameOf(element.Kind, declared) == element.Fqn)
            return (declared, file);
    return (null, null);
  }

  /// <summary>
  /// Goes to the element's first declaration; false when the solution declares none. The IDE's editor, which would show
  /// it, is not here.
  /// </summary>
  public virtual bool NavigateTo(Element element) => GetDeclaredElement(element, null, null).Item1 != null;

  private static string? NameOf(ElementKind kind, IDeclaredElement element) => (kind, element) switch
  {
    (ElementKind.Type, ITypeElement type) => type.ClrName,
    (ElementKind.Method, IFunction function) => function.GetContainingType().ClrName + "." + function.ShortName,
    _ => null
  };
}
