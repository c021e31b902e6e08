// Stands in for the host build script's file taken from a package: the package, and where the file goes under the folder it is extracted to.
using JetBrains.Util;
using JetBrains.Util.Storage;

namespace JetBrains.Application.BuildScript.NuGetHelpers;

public sealed record FileFromNugetPackage<TPackage>(TPackage Package, RelativePath EffectivePath, ImmutableFileItem File);
