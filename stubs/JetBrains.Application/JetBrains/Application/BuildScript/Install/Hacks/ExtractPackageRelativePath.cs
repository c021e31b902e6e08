// Stands in for the host build script's artifact telling into which folder under the install root a package is extracted.
using JetBrains.Build;
using JetBrains.Util;
using JetBrains.Util.Storage.Packages;

namespace JetBrains.Application.BuildScript.Install.Hacks;

[BuildArtifact(Cardinality.Multiple)]
public sealed record ExtractPackageRelativePath(JetPackageIdentity PackageIdentity, RelativePath FolderToExtract);
