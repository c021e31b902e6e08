// Holds the plug-in's project model features namespace, which its document summary action imports without taking a type from it.
namespace JetBrains.dotCover.EntryPoints.Rider.Backend.Features.ProjectModelFeatures
{
  public static class ProjectModelFeaturesNamespace
  {
  }
}
