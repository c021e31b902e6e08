// Stands in for the host installer's artifact naming an assembly to precompile to native code on install.
using JetBrains.Build;
using JetBrains.Util;

namespace JetBrains.Application.Install.Ngen;

[BuildArtifact(Cardinality.Multiple)]
public sealed record AssemblyToNgenInstallArtifact(FileSystemPath Assembly);
