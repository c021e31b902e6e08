// Stands in for the host build script's artifact of a package of the product's binaries made by a build step.
using JetBrains.Build;
using JetBrains.Util.Storage.Packages;

namespace JetBrains.Application.BuildScript.Compile;

[BuildArtifact(Cardinality.Multiple)]
public sealed record ProductBinaryPackageArtifact(IJetNugetPackage Package)
{
  public override string ToString() => Package.ToString()!;
}
