// Stands in for the IDE's C# declared elements namespace, which part 008 imports without taking a type from it.
namespace JetBrains.ReSharper.Psi.CSharp.DeclaredElements
{
  public static class CSharpDeclaredElementsNamespace
  {
  }
}
