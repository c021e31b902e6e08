// Stands in for the host build script's name of a subplatform: its path relative to the product's source root.
using JetBrains.Util;

namespace JetBrains.Application.BuildScript.Solution;

public sealed record SubplatformName(RelativePath RelativePath);
