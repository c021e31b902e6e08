// Stands in for the platform's NuGet package read from a .nupkg: here made from its identity, dependencies and files.
using System.Collections.Generic;
using JetBrains.Util.Storage;

namespace JetBrains.Util.Storage.Packages;

public sealed record JetNugetPackage(JetPackageIdentity Identity, IReadOnlyCollection<string> DependencyIds, IReadOnlyCollection<ImmutableFileItem> Files) : IJetNugetPackage
{
  public override string ToString() => Identity.ToString();
}
