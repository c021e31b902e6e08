// Stands in for the IDE's syntax tree element of a Razor code block or expression.
using JetBrains.ReSharper.Psi.ExtensionsAPI.Tree;
using JetBrains.ReSharper.Psi.Razor.Tree;

namespace JetBrains.ReSharper.Psi.Razor.Impl.Tree;

public sealed class RazorCodeElement : CompositeElement, IRazorCode
{
  public RazorCodeElement(PsiLanguageType language) : base(language)
  {
  }
}
