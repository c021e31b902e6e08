// Stands in for the IDE's navigation services namespace, which part 008 imports without taking a type from it.
namespace JetBrains.ReSharper.Feature.Services.Navigation
{
  public static class FeatureServicesNavigationNamespace
  {
  }
}
