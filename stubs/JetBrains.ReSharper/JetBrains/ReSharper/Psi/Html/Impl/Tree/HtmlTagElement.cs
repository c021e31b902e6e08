// Stands in for the IDE's syntax tree element of an HTML tag.
using JetBrains.ReSharper.Psi.ExtensionsAPI.Tree;
using JetBrains.ReSharper.Psi.Html.Tree;

namespace JetBrains.ReSharper.Psi.Html.Impl.Tree;

public sealed class HtmlTagElement : CompositeElement, IHtmlTag
{
  public HtmlTagElement(PsiLanguageType language) : base(language)
  {
  }
}
