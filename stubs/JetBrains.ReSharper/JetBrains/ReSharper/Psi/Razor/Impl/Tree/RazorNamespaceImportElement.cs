// Stands in for the IDE's syntax tree element of a Razor @using directive.
using JetBrains.ReSharper.Psi.ExtensionsAPI.Tree;
using JetBrains.ReSharper.Psi.Razor.Tree;

namespace JetBrains.ReSharper.Psi.Razor.Impl.Tree;

public sealed class RazorNamespaceImportElement : CompositeElement, IRazorNamespaceImport
{
  public RazorNamespaceImportElement(PsiLanguageType language) : base(language)
  {
  }
}
