// Stands in for the IDE's code-model navigation namespace, which part 008 imports without taking a type from it.
namespace JetBrains.ReSharper.Psi.Navigation
{
  public static class PsiNavigationNamespace
  {
  }
}
