// Stands in for the host build script's artifact naming the folder the product's binaries are installed to.
using JetBrains.Build;
using JetBrains.Util;

namespace JetBrains.Application.BuildScript.Install;

[BuildArtifact(Cardinality.ExactlyOne)]
public sealed record ProductBinariesDirArtifact(FileSystemPath ProductBinariesDir);
