// Stands in for the IDE's custom navigation namespace, which part 008 imports without taking a type from it.
namespace JetBrains.ReSharper.Feature.Services.Navigation.CustomNavigation
{
  public static class CustomNavigationNamespace
  {
  }
}
