// Stands in for the host build script's package made by a build step: what it holds, and its .nupkg file.
using System.Collections.Generic;
using JetBrains.Util.Storage;
using JetBrains.Util.Storage.Packages;

namespace JetBrains.Application.BuildScript.NuGetHelpers;

public sealed record BuiltNugetPackage(JetPackageIdentity Identity, IReadOnlyCollection<string> DependencyIds, IReadOnlyCollection<ImmutableFileItem> Files,
  ImmutableFileItem Nupkg) : IJetNugetPackage
{
  public ImmutableFileItem GetNupkgFileItem() => Nupkg;

  public override string ToString() => Identity.ToString();
}
