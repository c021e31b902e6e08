// Stands in for the platform's collection utilities namespace, which part 013 imports without taking a type from it.
namespace JetBrains.Util.Collections
{
  public static class UtilCollectionsNamespace
  {
  }
}
