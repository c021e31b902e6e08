// Stands in for the IDE's unit-test explorer namespace, which part 015 imports without taking a type from it.
namespace JetBrains.ReSharper.UnitTestExplorerInterface
{
  public static class UnitTestExplorerInterfaceNamespace
  {
  }
}
