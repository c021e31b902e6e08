// Stands in for the IDE code model's pointers to declared elements: the stand-in's elements never go stale, so a pointer holds its element.

namespace JetBrains.ReSharper.Psi.Pointers;

public static class PsiPointersExtensions
{
  public static IDeclaredElementPointer<T> CreateElementPointer<T>(this T element) where T : IDeclaredElement => new Pointer<T>(element);

  private sealed class Pointer<T>(T element) : IDeclaredElementPointer<T> where T : IDeclaredElement
  {
    public T FindDeclaredElement() => element;
  }
}
