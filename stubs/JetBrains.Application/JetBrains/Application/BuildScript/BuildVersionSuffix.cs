// Stands in for the host build script's artifact carrying the suffix of this build's version.
using JetBrains.Build;

namespace JetBrains.Application.BuildScript;

[BuildArtifact(Cardinality.ExactlyOne)]
public class BuildVersionSuffix
{
  public BuildVersionSuffix(string suffix) => Suffix = suffix;

  public string Suffix { get; }
}
