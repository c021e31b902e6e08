// Stands in for the host build script's conversion of its versions into NuGet's.
using NuGet.Versioning;

namespace JetBrains.Application.BuildScript.NuGetHelpers;

public static class SemanticVersionEx
{
  public static NuGetVersion ToNuGet4Version(this SemanticVersion version) =>
    new(version.Major, version.Minor, version.Patch, version.ReleaseLabels, version.Metadata);
}
