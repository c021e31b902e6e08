// Stands in for the IDE's code-model context actions namespace, which part 008 imports without taking a type from it.
namespace JetBrains.ReSharper.Psi.Impl.Shared.ContextActions
{
  public static class PsiContextActionsNamespace
  {
  }
}
