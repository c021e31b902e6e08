// Stands in for the host build script's marker artifact: the packages have been extracted into the product's bin folder.
using JetBrains.Build;

namespace JetBrains.Application.BuildScript.Install;

[BuildArtifact(Cardinality.ExactlyOne)]
public sealed class ExtractPackagesToBinDir
{
}
