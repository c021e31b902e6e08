// Stands in for the IDE's lookup of a language's formatter: the stand-in languages have none.

namespace JetBrains.ReSharper.Psi.CodeStyle;

public static class LanguageFormatterEx
{
  public static ICodeFormatter? Formatter(this PsiLanguageType language) => null;
}
