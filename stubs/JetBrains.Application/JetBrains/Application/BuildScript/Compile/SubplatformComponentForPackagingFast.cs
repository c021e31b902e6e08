// Stands in for the host build script's artifact attaching package metadata to a subplatform for packaging.
using JetBrains.Application.BuildScript.PackageSpecification;
using JetBrains.Application.BuildScript.Solution;

namespace JetBrains.Application.BuildScript.Compile;

public sealed record SubplatformComponentForPackagingFast(SubplatformName SubplatformName, JetPackageMetadata Metadata);
