// Stands in for the IDE's language of a syntax tree.

namespace JetBrains.ReSharper.Psi;

public abstract class PsiLanguageType
{
  protected PsiLanguageType(string name) => Name = name;

  public string Name { get; }

  public override string ToString() => Name;
}
