// Stands in for the host build script's artifact marking that one part of a local install is done.
using JetBrains.Build;

namespace JetBrains.Application.BuildScript.Install;

[BuildArtifact(Cardinality.Multiple)]
public sealed class LocalInstallPart
{
}
