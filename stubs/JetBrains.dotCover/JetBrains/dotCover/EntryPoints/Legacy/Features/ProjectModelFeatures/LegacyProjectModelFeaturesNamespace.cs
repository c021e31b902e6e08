// Stands in for the namespace JetBrains.dotCover.EntryPoints.Legacy.Features.ProjectModelFeatures, which the coverage plug-in imports without taking a type from it.

namespace JetBrains.dotCover.EntryPoints.Legacy.Features.ProjectModelFeatures;

public static class LegacyProjectModelFeaturesNamespace
{
}
