/*
 * Splits the packages of Rider and its bundled products into groups per runtime for packaging. For
 * each runtime id, the package closure of the main subplatform is collected first. Each bundled
 * product's closure is then reduced by that set. Packages of shareable products are grouped by the
 * exact set of products that need them, and non-shareable products get what remains after the main
 * and shared packages are removed. Two build steps feed this core with different runtime lists,
 * and a third step collapses groups that are identical across all runtimes into
 * runtime-independent artifacts and logs the outcome.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Application.BuildScript;
using JetBrains.Application.BuildScript.NuGetHelpers;
using JetBrains.Application.BuildScript.Solution;
using JetBrains.Build;
using JetBrains.Diagnostics;
using JetBrains.Diagnostics.StringInterpolation;
using JetBrains.Rider.Backend.Install;
using JetBrains.Util;
using JetBrains.Util.Special;
using JetBrains.Util.Storage.Packages;

namespace JetBrains.Rider.Product.Installer
{
  public static class RiderBundledProductTasks
  {
    /// <summary>
    /// Core of both shuffle steps. It returns the bundled-product groups for all requested runtimes
    /// and one main artifact per entry of rids, which the second pass looks up with Single.
    /// </summary>
    private static Tuple<MergeableRiderBundledProductsPackagesArtifact[], RiderProductPackagesBaseArtifact[]> ShuffleBundledProductsPackages(
      [NotNull] InputPackage[] inputPackages, [NotNull] RiderBundledProductArtifact[] bundleds,
      [NotNull] AllAssembliesOnEverything allass, [NotNull] ILogger logger, JetRuntimeId[] rids)
    {
      logger.Verbose($"{nameof(ShuffleBundledProductsPackages)}" +
                     $" input packages: {inputPackages.Select(x => x.GetPackageIdentity()).QuoteSetIfNeeded()}." );

      // The main subplatform is the one containing this class. Lookup errors are only logged
      // verbosely, and a null name means no such subplatform is loaded.
      SubplatformName mainSubplatformName =
        AllAssembilesEx.TryFindSubplatformByClass(typeof(RiderBundledProductTasks), allass.Subplatforms,
          OnError.Verbose(logger))?.Name;
      if (mainSubplatformName == null)
        // if this bundled task is invoked out of the Rider context, we need to gracefully fail here
        return Tuple.Create(EmptyArray.GetInstance<MergeableRiderBundledProductsPackagesArtifact>(),
          EmptyArray.GetInstance<RiderProductPackagesBaseArtifact>());

      // Main closures are built eagerly by ToArray, so they exist before the bundled pass
      // subtracts them. An exception from GetRelatedPackages here is not caught.
      var mainPackages = rids.Select(rid => {
        logger.Info($"Collecting related packages for subplatform {mainSubplatformName} (" +
                    $"{"Rider"}) for {rid}");
        JetHashSet<JetPackageIdentity> pkgsMain = GetRelatedPackages(inputPackages, mainSubplatformName, rid);
        logger.Info($"Collected related packages for {mainSubplatformName} for {rid}:" +
                    $" {pkgsMain.QuoteSetIfNeeded()}.");
        return new RiderProductPackagesBaseArtifact(pkgsMain.ToImmutableHashSet(), rid);
      }).ToArray();

      logger.Info($"Considering products for shipping as bundled plugins: {bundleds.QuoteSetIfNeeded()}.");

      var res = rids
        .SelectMany(rid =>
        {
          var pkgsMain = mainPackages.Single(x => x.RuntimeId == rid).PackageIdentities;
          // Only products that allow common plugin files take part in sharing. This sequence is
          // lazy and is enumerated once, by the foreach that fills mapPackageToOwner.
          var bundledsUniques = bundleds
            .Where(bundled => bundled.AllowCommonPluginFiles)
            .Select(bundled =>
            {
              var p = new BundledRelatedPackages {Product = bundled};
              // A failed closure for one shareable product is logged and replaced by an empty set,
              // so the other products and runtimes still get their groups.
              try
              {
                logger.Info($"Collecting related packages for bundled plugin {bundled} for {rid}.");
                p.Packages = GetRelatedPackages(inputPackages, bundled.SubplatformName, rid);
                // Packages that ship with the main product are removed, so they never appear again
                // in a bundled group.
                p.Packages.ExceptWith(pkgsMain);
                logger.Info($"Collected related packages for bundled plugin {bundled} for {rid}, except for main" +
                            $" product's: {p.Packages.QuoteSetIfNeeded()}.");
              }
              catch (Exception ex)
              {
                logger.Error(ex, $"Failed to collect related packages for bundled product {bundled} for {rid}.");
                p.Packages = new JetHashSet<JetPackageIdentity>();
              }
              return p;
            });

          // merge related packages
          var mapPackageToOwner = new OneToSetMap<JetPackageIdentity, RiderBundledProductArtifact>();
          // Inverts the closures into a package-to-owners map, so a package reached by several
          // products gets all of them as owners. A false result from Add, meaning the same pair
          // was added twice, is only logged.
          foreach (var pp in bundledsUniques)
          foreach (var pkg in pp.Packages)
          if (!mapPackageToOwner.Add(pkg, pp.Product))
            logger.LogAssertion($"Unexpectedly, package {pkg.QuoteIfNeeded()} has been owned by" +
                                $" {pp.Product.QuoteIfNeeded()} multiple times.");

          // Groups packages by their exact owner set. Example: if A needs {p1,p2,p3} and B needs
          // {p2,p3,p4}, the map gives p1->{A}, p2 and p3->{A,B}, and p4->{B}. That yields three
          // groups: {A}:[p1], {A,B}:[p2,p3] and {B}:[p4].
          var ownedpkgs = new OneToListMap<OwnershipSet, JetPackageIdentity>();
          foreach (var pkg in mapPackageToOwner)
            ownedpkgs.Add(new OwnershipSet(pkg.Value), pkg.Key);

          IEnumerable<MergeableRiderBundledProductsPackagesArtifact> sharedBundles = ownedpkgs
            .Select(ownedpkgs =>
              new MergeableRiderBundledProductsPackagesArtifact(
                ownedpkgs.Key.OwnersSorted.ToImmutableArray(),
                ownedpkgs.Value.ToImmutableHashSet(), rid));

          // Products that disallow common files get one group each, owned by themselves alone.
          // This lazy query runs only in the outer ToArray, after mapPackageToOwner is complete,
          // so packages claimed by shareable products are removed from each tool's set. Exceptions
          // from GetRelatedPackages are not caught here.
          IEnumerable<MergeableRiderBundledProductsPackagesArtifact> nonsharedBundles = bundleds
            .Where(bundled => !bundled.AllowCommonPluginFiles)
            .Select(tool =>
            {
              logger.Info($"Collecting related packages for bundled tool {tool.ProductName} for {rid}.");
              var pkgsTool = GetRelatedPackages(inputPackages, tool.SubplatformName, rid);
              pkgsTool.ExceptWith(pkgsMain);
              pkgsTool.ExceptWith(mapPackageToOwner.Keys);
              logger.Info($"Collected related packages for bundled tool {tool.ProductName} for {rid}:" +
                          $" {pkgsTool.QuoteSetIfNeeded()}.");
              return new MergeableRiderBundledProductsPackagesArtifact(ImmutableArray.Create(tool),
                pkgsTool.ToImmutableHashSet(), rid);
            });

          // Per runtime, shared groups come first and per-tool groups follow. SelectMany flattens
          // every runtime into one array.
          return sharedBundles.Concat(nonsharedBundles);
        }).ToArray();

      return Tuple.Create(
        res,
        mainPackages);
    }

    /// <summary>
    /// Resolves the package id produced by GetSubplatformPackageId for the name and "JetBrains",
    /// together with its references, for a single runtime id. Any resolution error throws. Callers
    /// shrink the returned set in place with ExceptWith.
    /// </summary>
    private static JetHashSet<JetPackageIdentity> GetRelatedPackages(InputPackage[] inputPackages,
      SubplatformName name, JetRuntimeId jetRuntimeId)
    {
      var res = inputPackages
        .FindPackagesAndTheirReferencesForJetRuntimeIds(
          new[] { AllAssembliesLocator.GetSubplatformPackageId(name, "JetBrains") }, new[] { jetRuntimeId }, OnError.Throw)
        .Select(x => x.GetPackageIdentity())
        .ToJetHashSet();
      return res;
    }

    /// <summary>
    /// Key for the package grouping: the owning products stored as a sorted array, so equality,
    /// hashing and ordering don't depend on the order in which owners were added.
    /// </summary>
    private class OwnershipSet : IEquatable<OwnershipSet>, IComparable<OwnershipSet>
    {
      public readonly RiderBundledProductArtifact[] OwnersSorted;

      public OwnershipSet([NotNull] IEnumerable<RiderBundledProductArtifact> owners)
      {
        if (owners == null)
          throw new ArgumentNullException(nameof(owners));

        // Sorting with the default ordering is what lets {A,B} and {B,A} compare equal element by
        // element.
        OwnersSorted = owners.OrderBy().ToArray();
      }

      public bool Equals(OwnershipSet other)
      {
        if (ReferenceEquals(null, other))
          return false;
        if (ReferenceEquals(this, other))
          return true;
        // Element-wise array comparison, which relies on both arrays having been sorted in the
        // constructor.
        return ArrayUtil.ArrayEqualityComparer<RiderBundledProductArtifact>.Default.Equals(OwnersSorted,
          other.OwnersSorted);
      }

      public override bool Equals(object obj)
      {
        if (obj == null)
          return false;
        if (ReferenceEquals(this, obj))
          return true;
        // An exact type match is required, so an instance of a derived type never equals an
        // OwnershipSet.
        if (obj.GetType() != GetType())
          return false;
        return Equals((OwnershipSet) obj);
      }

      public override int GetHashCode()
      {
        if (OwnersSorted == null)
          return 0;
        // The hash comes from the same array comparer as Equals, which keeps the two consistent
        // for OneToListMap keys.
        return ArrayUtil.ArrayEqualityComparer<RiderBundledProductArtifact>.Default.GetHashCode(OwnersSorted);
      }

      public static bool operator ==(OwnershipSet left, OwnershipSet right)
      {
        // Goes through the static object.Equals, which handles null and identical references
        // before calling the override.
        return Equals(left, right);
      }

      public static bool operator !=(OwnershipSet left, OwnershipSet right)
      {
        return !Equals(left, right);
      }

      public override string ToString()
      {
        return OwnersSorted.QuoteListIfNeeded().ToString();
      }

      int IComparable<OwnershipSet>.CompareTo(OwnershipSet other)
      {
        // A null other sorts before any set.
        if (other == null)
          return 1;
        return ArrayUtil.ArrayEqualityComparer<RiderBundledProductArtifact>.Default.Compare(OwnersSorted,
          other.OwnersSorted);
      }
    }


    /// <summary>
    /// Pairs a shareable bundled product with its closure after the main packages are subtracted.
    /// Because it is a struct, each lambda call fills its own copy and returns it.
    /// </summary>
    private struct BundledRelatedPackages
    {
      public JetHashSet<JetPackageIdentity> Packages;
      public RiderBundledProductArtifact Product;
    }

    /// <summary>
    /// Build step for the runtimes that are not already produced as Windows installable packages.
    /// Core results are rewrapped into the public artifact types.
    /// </summary>
    [BuildStep]
    public static Tuple<MergeableRiderBundledProductsPackagesArtifact[],
      RiderProductPackagesArtifact[]> ShuffleBundledProductsPackages(
        [NotNull] InputPackage[] inputPackages, [NotNull] RiderBundledProductArtifact[] bundleds,
        [NotNull] AllAssembliesOnEverything allass, [NotNull] ILogger logger,
        RiderProductWindowsPackagesArtifact[] mainInstallablePackages)
  {
    // Runtime ids found in mainInstallablePackages are removed from the fixed list of six. If all
    // six are covered, the core gets an empty list and both results are empty.
    var allrids = new[]
      {
        JetRuntimeId.LinuxGlibcArm64,
        JetRuntimeId.LinuxGlibcX64,
        JetRuntimeId.MacOsArm64,
        JetRuntimeId.MacOsX64,
        JetRuntimeId.WindowsArm64,
        JetRuntimeId.WindowsX64,
      }
      .Except(mainInstallablePackages.Select(x => x.RuntimeId))
      .ToArray();

    // bundle products to merge common packages into a single product.
    var (medianBundledProducts, medianMainProducts) =
      ShuffleBundledProductsPackages(inputPackages, bundleds, allass, logger, allrids);

    // Each core artifact is rewrapped with the same owners, packages and runtime id.
    return Tuple.Create(
      medianBundledProducts
        .Select(x =>
          // copy as-is
          new MergeableRiderBundledProductsPackagesArtifact(x.OwnersSorted, x.PackageIdentities, x.RuntimeId))
        .ToArray(),
      medianMainProducts
        .Select(x =>
          // copy as-is
          new RiderProductPackagesArtifact(x.PackageIdentities, x.RuntimeId))
        .ToArray());
  }

    /// <summary>
    /// Build step that shuffles only for the runtime the build runs on, and only under Windows.
    /// Elsewhere it returns two empty arrays. Its main results have the type that the other shuffle
    /// step takes as mainInstallablePackages.
    /// </summary>
    [BuildStep]
    public static Tuple<RiderBundledProductsWindowsPackagesArtifact[],
      RiderProductWindowsPackagesArtifact[]>
      ShuffleBundledProductsInstallableWindowsPackages([NotNull] InputPackage[] inputPackages,
        [NotNull] RiderBundledProductArtifact[] bundleds, [NotNull] AllAssembliesOnEverything allass,
        [NotNull] ILogger logger)
    {
      if (!PlatformUtil.IsRunningUnderWindows)
        return Tuple.Create(
          EmptyArray.GetInstance<RiderBundledProductsWindowsPackagesArtifact>(),
          EmptyArray.GetInstance<RiderProductWindowsPackagesArtifact>());

      var (medianBundledProducts, medianMainProducts) =
        ShuffleBundledProductsPackages(inputPackages, bundleds, allass, logger,
          new[] {JetRuntimeId.OSRuntimeId});

      return Tuple.Create(
        medianBundledProducts
          .Select(x => new RiderBundledProductsWindowsPackagesArtifact(x.OwnersSorted, x.PackageIdentities,
            x.RuntimeId))
          .ToArray(),
        medianMainProducts
          .Select(x => new RiderProductWindowsPackagesArtifact(x.PackageIdentities, x.RuntimeId))
          .ToArray());
    }

    /// <summary>
    /// Collapses groups with the same owners into one runtime-independent artifact where possible,
    /// then logs the result.
    /// </summary>
    [BuildStep]
    public static RiderBundledProductsPackagesArtifact[] MergeRuntimeSpecificBundledProductsPackages(
      [NotNull] MergeableRiderBundledProductsPackagesArtifact[] bundledPackages,
      [NotNull] ILogger logger)
    {
      // All runtime ids seen anywhere in the input, sorted, form the reference list that a group
      // must cover to be collapsed.
      var riderRuntimeIds = bundledPackages.Select(x => x.RuntimeId).Distinct().OrderBy().ToArray();
      // Owner arrays are compared element by element, not by ImmutableArray's default equality.
      var mergedPackageList = bundledPackages
        .GroupBy(x => x.OwnersSorted, ArrayUtil.ArrayEqualityComparer<RiderBundledProductArtifact>.Default)
        .SelectMany<IGrouping<ImmutableArray<RiderBundledProductArtifact>,
          MergeableRiderBundledProductsPackagesArtifact>, RiderBundledProductsPackagesArtifact>(g =>
        {
          var ownedpkgs = g.ToArray();
          logger.Info(
            $"Merging runtime-specific bundled packages with the same content for product" +
            $"{(ownedpkgs[0].OwnersSorted.IsSingle() ? "" : "s")} " +
            $"{ownedpkgs[0].OwnersSorted.QuoteListIfNeeded()}.");
          // Collapse happens only when the group covers every runtime id and each runtime's
          // packages match the first one. Example: owners [A] present for linux-x64 and win-x64
          // with identical packages give one artifact with a null runtime id. If A is missing for
          // one runtime, or the sets differ, one artifact per runtime is kept.
          if (ownedpkgs.Select(x => x.RuntimeId).OrderBy().SequenceEqual(riderRuntimeIds))
          {
            var ownedpkgsFirst = ownedpkgs[0];
            // Package sets are compared with SequenceEqual, that is, element by element in
            // enumeration order.
            if (ownedpkgs.Skip(1).All(x => x.PackageIdentities.SequenceEqual(ownedpkgsFirst.PackageIdentities)))
              return new[]
              {
                new RiderBundledProductsPackagesArtifact(
                  ownedpkgsFirst.OwnersSorted,
                  ownedpkgsFirst.PackageIdentities, null)
              };
          }

          return ownedpkgs.Select(x =>
              // copy as-is
              new RiderBundledProductsPackagesArtifact(x.OwnersSorted, x.PackageIdentities, x.RuntimeId))
            .ToArray();
        })
        .ToArray();

      ReportPluginsSet(mergedPackageList, logger);
      return mergedPackageList;
    }

    /// <summary>
    /// Logs the merged artifacts in two passes, first those owned by exactly one product and then
    /// those shared by several. Each line names the runtime id only when it differs from the
    /// default value.
    /// </summary>
    private static void ReportPluginsSet(RiderBundledProductsPackagesArtifact[] packagesMap, ILogger logger)
    {
      // Report merge result.  One report for single-owner sets, and one report for shared sets.
      var commonpackages =
        packagesMap.Where(pkgs => pkgs.OwnersSorted.IsSingle()).ToList();
      var endUserPlugins = commonpackages;

      logger.Info($"Got {endUserPlugins.Count:N0} end-user bundled plugins.");
      foreach (var ownerPkg in endUserPlugins)
        logger.Info($"Got end-user bundled plugin for product " +
                    $"{ownerPkg.OwnersSorted.QuoteListIfNeeded()}" +
                    $"{(ownerPkg.RuntimeId != default ? $" for {ownerPkg.RuntimeId}" : "")}" +
                    $" with unique packages {ownerPkg.PackageIdentities.QuoteSetIfNeeded()}.");

      var sharedPackageSet =
        packagesMap.Where(pkgs => pkgs.OwnersSorted.HasMultiple()).ToList();

      logger.Info($"Got {sharedPackageSet.Count:N0} supplementary bundled plugins with extracted" +
                  $" shared packages.");
      foreach (var ownerPkg in sharedPackageSet)
        logger.Info($"Got supplementary bundled plugin with extracted shared packages for " +
                    $"products {ownerPkg.OwnersSorted.QuoteListIfNeeded()}" +
                    $"{(ownerPkg.RuntimeId != default ? $" for {ownerPkg.RuntimeId}" : "")}" +
                    $" holding {ownerPkg.PackageIdentities.QuoteSetIfNeeded()}.");
    }
  }
}
