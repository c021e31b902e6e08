// Stands in for the host build script's package-builder artifacts namespace, which part 021 imports without taking a type from it.

namespace JetBrains.Build.PackageBuilder.Artifacts;

public static class PackageBuilderArtifactsNamespace
{
}
