// Stands in for the host build script's artifact listing the third-party libraries a product ships.
using System.Collections.Generic;
using JetBrains.Build;

namespace JetBrains.Application.Build.License;

[BuildArtifact]
public class ThirdPartyLibrariesForProduct
{
  public ThirdPartyLibrariesForProduct(IReadOnlyList<string> libraries) => Libraries = libraries;

  public IReadOnlyList<string> Libraries { get; }
}
