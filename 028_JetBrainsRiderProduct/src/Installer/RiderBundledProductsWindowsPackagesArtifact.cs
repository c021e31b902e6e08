/*
 * Declares two build artifacts that carry the same data: sorted owners, a set of package
 * identities and an optional runtime id, all held by a shared base class. The Windows artifact
 * also has a build step that converts each instance into a mergeable artifact, one output per
 * input.
 */
using System.Collections.Immutable;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Build;
using JetBrains.Util;
using JetBrains.Util.Storage.Packages;

namespace JetBrains.Rider.Product.Installer
{
  [BuildArtifact(Cardinality.ExactlyOne)]
  public class RiderBundledProductsWindowsPackagesArtifact : RiderBundledProductsPackagesBaseArtifact
  {
    public RiderBundledProductsWindowsPackagesArtifact(
      ImmutableArray<Rider.Backend.Install.RiderBundledProductArtifact> ownersSorted,
      [NotNull] ImmutableHashSet<JetPackageIdentity> packageIdentities,
      [CanBeNull] JetRuntimeId runtimeId)
      : base(ownersSorted, packageIdentities, runtimeId) { }

    /// <summary>
    /// Select keeps the input order, so element i of the result comes from bundledPackages[i]. An
    /// empty input gives an empty array.
    /// </summary>
    [BuildStep]
    public static MergeableRiderBundledProductsPackagesArtifact[] AsMergeableRiderBundledProductsPackages(
      RiderBundledProductsWindowsPackagesArtifact[] bundledPackages) =>
      bundledPackages.Select(x => new MergeableRiderBundledProductsPackagesArtifact(x.OwnersSorted,
        x.PackageIdentities, x.RuntimeId)).ToArray();
  }

  /// <summary>
  /// Built from the same three values as the Windows artifact, but it has no conversion step of its
  /// own.
  /// </summary>
  [BuildArtifact(Cardinality.ExactlyOne)]
  public class RiderBundledProductsPackagesArtifact : RiderBundledProductsPackagesBaseArtifact
  {
    public RiderBundledProductsPackagesArtifact(
      ImmutableArray<Rider.Backend.Install.RiderBundledProductArtifact> ownersSorted,
      [NotNull] ImmutableHashSet<JetPackageIdentity> packageIdentities,
      [CanBeNull] JetRuntimeId runtimeId)
      : base(ownersSorted, packageIdentities, runtimeId) { }
  }
}
