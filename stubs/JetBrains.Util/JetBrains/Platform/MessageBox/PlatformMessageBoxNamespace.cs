// Stands in for the platform's message box namespace, which part 015 imports without taking a type from it.
namespace JetBrains.Platform.MessageBox
{
  public static class PlatformMessageBoxNamespace
  {
  }
}
