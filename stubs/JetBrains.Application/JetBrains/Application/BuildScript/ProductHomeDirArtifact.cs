// Stands in for the host build script's artifact naming the product's source home directory.
using JetBrains.Util;

namespace JetBrains.Application.BuildScript;

public sealed record ProductHomeDirArtifact(FileSystemPath ProductHomeDir);
