// Holds the namespace JetBrains.dotCover.EntryPoints.Properties, which the entry points import without taking a type from it.
namespace JetBrains.dotCover.EntryPoints.Properties
{
  public static class EntryPointsPropertiesNamespace
  {
  }
}
