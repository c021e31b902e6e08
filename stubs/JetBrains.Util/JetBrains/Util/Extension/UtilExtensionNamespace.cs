// Stands in for the platform's string extensions namespace, which part 008 imports without taking a type from it.
namespace JetBrains.Util.Extension
{
  public static class UtilExtensionNamespace
  {
  }
}
