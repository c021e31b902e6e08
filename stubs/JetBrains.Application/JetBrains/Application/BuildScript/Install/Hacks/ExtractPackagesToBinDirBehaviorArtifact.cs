// Stands in for the host installer's artifact carrying how packages get into the bin folder.
using JetBrains.Build;

namespace JetBrains.Application.BuildScript.Install.Hacks;

[BuildArtifact(Cardinality.ExactlyOne)]
public sealed record ExtractPackagesToBinDirBehaviorArtifact(HackBehavior Behavior);
