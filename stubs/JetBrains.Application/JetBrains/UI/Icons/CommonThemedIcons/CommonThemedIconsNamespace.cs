// Stands in for the platform's common icons namespace, which part 008 imports without taking a type from it.
namespace JetBrains.UI.Icons.CommonThemedIcons
{
  public static class CommonThemedIconsNamespace
  {
  }
}
