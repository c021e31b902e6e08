// Stands in for the host build script's artifact carrying the suffix of this build's version.
using JetBrains.Build;

namespace JetBrains.Application.BuildScript;

[BuildArtifact(Cardinality.ExactlyOne)]
public class BuildVersionSuffix
{
  public BuildVersionSuffix(string suffix) => Suffix = suffix;

  public string Suffix { get; }

  /// <summary>The version with this build's suffix as its release label (none when the suffix is empty).</summary>
  public NuGet.Versioning.SemanticVersion? ToSemanticVersion(System.Version version) =>
    new(version.Major, version.Minor, System.Math.Max(version.Build, 0), Suffix);
}
