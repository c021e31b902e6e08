// Stands in for the host build script's package that is an input of the build: a NuGet package the product's parts were built into.
using JetBrains.Util.Storage.Packages;

namespace JetBrains.Application.BuildScript.NuGetHelpers;

public class InputPackage
{
  public InputPackage(IJetNugetPackage package) => Package = package;

  public IJetNugetPackage Package { get; }

  public JetPackageIdentity GetPackageIdentity() => Package.Identity;

  public override string ToString() => Package.Identity.ToString();
}
