// Stands in for the IDE's navigation extensions namespace, which part 008 imports without taking a type from it.
namespace JetBrains.ReSharper.Feature.Services.Navigation.NavigationExtensions
{
  public static class NavigationExtensionsNamespace
  {
  }
}
