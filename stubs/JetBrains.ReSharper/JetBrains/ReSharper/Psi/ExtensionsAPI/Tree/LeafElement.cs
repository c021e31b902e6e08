// Stands in for the IDE's token of a syntax tree: a piece of the file's text.
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Psi.ExtensionsAPI.Tree;

public class LeafElement : TreeElement, ITokenNode
{
  private readonly string myText;

  public LeafElement(PsiLanguageType language, string text) : base(language) => myText = text;

  public override string GetText() => myText;
}
