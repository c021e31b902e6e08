// Stands in for the IDE's UI-extension properties namespace, which part 015 imports without taking a type from it.
namespace JetBrains.IDE.UI.Extensions.Properties
{
  public static class IdeUiExtensionsPropertiesNamespace
  {
  }
}
