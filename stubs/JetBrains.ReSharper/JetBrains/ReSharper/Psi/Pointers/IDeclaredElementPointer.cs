// Stands in for the IDE code model's pointer that finds a declared element again after the code changes.

namespace JetBrains.ReSharper.Psi.Pointers;

public interface IDeclaredElementPointer<out T> where T : IDeclaredElement
{
  T? FindDeclaredElement();
}
