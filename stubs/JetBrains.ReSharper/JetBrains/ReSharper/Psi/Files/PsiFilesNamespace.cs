// Stands in for the IDE's code-model files namespace, which part 008 imports without taking a type from it.
namespace JetBrains.ReSharper.Psi.Files
{
  public static class PsiFilesNamespace
  {
  }
}
