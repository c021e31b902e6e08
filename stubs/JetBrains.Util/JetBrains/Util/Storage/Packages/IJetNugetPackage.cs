// Stands in for the platform's view of a NuGet package: its identity, the ids of the packages it depends on, and its files.
using System.Collections.Generic;

using JetBrains.Util.Storage;

namespace JetBrains.Util.Storage.Packages;

public interface IJetNugetPackage
{
  JetPackageIdentity Identity { get; }

  IReadOnlyCollection<string> DependencyIds { get; }

  IReadOnlyCollection<ImmutableFileItem> Files { get; }
}
