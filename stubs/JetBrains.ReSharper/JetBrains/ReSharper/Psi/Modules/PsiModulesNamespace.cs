// Stands in for the IDE's code-model modules namespace, which part 008 imports without taking a type from it.
namespace JetBrains.ReSharper.Psi.Modules
{
  public static class PsiModulesNamespace
  {
  }
}
