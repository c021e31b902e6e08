// Stands in for the IDE's C# language type.

namespace JetBrains.ReSharper.Psi.CSharp;

public class CSharpLanguage : PsiLanguageType
{
  public static readonly CSharpLanguage Instance = new();

  private CSharpLanguage() : base("CSHARP")
  {
  }
}
