// Stands in for the IDE's Razor language type.

namespace JetBrains.ReSharper.Psi.Razor;

public class RazorLanguage : PsiLanguageType
{
  public static readonly RazorLanguage Instance = new();

  private RazorLanguage() : base("RAZOR")
  {
  }
}
