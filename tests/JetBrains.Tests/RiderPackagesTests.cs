/*
 * Tests how the build tasks split input packages between the IDE and its bundled plug-ins, and how
 * they pack frontend binaries. Two tests run the full build steps. One drives frontend packing
 * with no location and with a mixed one, one feeds hand-made packages to the shuffle and merge
 * tasks, and one runs the deps.json path fix on a fake binaries folder. Together they pin these
 * rules: there is one main package set per runtime, a package two plug-ins need goes into one set
 * they share, and plug-in sets do not repeat the main set's packages.
 */
using System;
using System.IO;
using System.Linq;
using Host.Jobs;
using System.Collections.Generic;
using JetBrains.Application.BuildScript;
using JetBrains.Application.BuildScript.Application.Eula;
using JetBrains.Application.BuildScript.Compile;
using JetBrains.Application.BuildScript.Install;
using JetBrains.Application.BuildScript.Install.Hacks;
using JetBrains.Application.BuildScript.NuGetHelpers;
using JetBrains.Application.Components;
using JetBrains.Application.BuildScript.Solution;
using JetBrains.Lifetimes;
using JetBrains.Rider.Backend.Install;
using JetBrains.Rider.Product.Install;
using JetBrains.Rider.Product.Installer;
using JetBrains.Util;
using JetBrains.Util.Storage;
using JetBrains.Util.Storage.Packages;

public class RiderPackagesTests
{
  [Fact]
  public void BuildStepsSplitTheInputPackagesIntoTheIdesAndTheBundledPlugInsSets()
  {
    using var definition = new LifetimeDefinition();
    // Steps are kept, not just their artifacts, so a single step can be picked out by name further
    // down.
    var steps = BuildStepsJob.Runner(definition.Lifetime, Path.GetTempPath()).Run();
    var artifacts = steps.SelectMany(s => s.Produced).ToList();

    var main = artifacts.OfType<RiderProductPackagesArtifact>().ToList();
    // Six distinct runtime ids appear across the main package sets.
    Assert.Equal(6, main.Select(m => m.RuntimeId).Distinct().Count());
    // Every main set includes the product package itself.
    Assert.All(main, m => Assert.Contains(m.PackageIdentities, p => p.Id == "JetBrains.Rider.Product"));
    var bundled = artifacts.OfType<RiderBundledProductsPackagesArtifact>().ToList();
    // The coverage plug-in (034) and Verse both need the protocol library: one set owned by both.
    Assert.Equal(new[] { "DotCoverRider", "DotCoverRider Verse", "DpaRider", "Verse" },
      bundled.Select(b => string.Join(" ", b.OwnersSorted.Select(o => o.ProductTechnicalName))).OrderBy(n => n, StringComparer.Ordinal));
    // Plug-in sets carry no runtime id.
    Assert.All(bundled, b => Assert.Null(b.RuntimeId));
    // No plug-in set repeats a package that the first main set already has.
    Assert.All(bundled, b => Assert.Empty(b.PackageIdentities.Intersect(main[0].PackageIdentities)));
    // Off Windows the Windows shuffle step still runs but produces nothing.
    if (!PlatformUtil.IsRunningUnderWindows)
      Assert.Empty(steps.Single(s => s.Step.Name == nameof(RiderBundledProductTasks.ShuffleBundledProductsInstallableWindowsPackages)).Produced);
  }

  [Fact]
  public void FrontendFilesArePackedIntoASharedPackageAndOnePerProcessor()
  {
    using var definition = new LifetimeDefinition();
    // A fresh temporary subdirectory is the working root here; only binary package artifacts are
    // kept.
    var packages = BuildStepsJob.Runner(definition.Lifetime, Directory.CreateTempSubdirectory().FullName).Run()
      .SelectMany(s => s.Produced).OfType<ProductBinaryPackageArtifact>().Select(p => (BuiltNugetPackage)p.Package).ToList();

    // One supplementary package plus one per processor architecture, compared after sorting by id.
    Assert.Equal(new[] { "JetBrains.Rider.Frontend.SupplementaryPackages", "JetBrains.Rider.Frontend.WindowsArm64", "JetBrains.Rider.Frontend.WindowsX64" },
      packages.Select(p => p.Identity.Id).OrderBy(id => id));
    var shared = packages.Single(p => p.Identity.Id.EndsWith("SupplementaryPackages"));
    // Ordinal order puts LICENSE.txt before assets, since uppercase L (76) sorts below lowercase a
    // (97).
    Assert.Equal(new[] { "LICENSE.txt", "assets/executables/lib/app.jar" }, shared.Files.Select(f => f.RelativePath.Path).OrderBy(p => p, StringComparer.Ordinal));
    // The launcher's bytes are decoded as UTF-8 to show that the x64 package got its own launcher.
    Assert.Equal("x64 launcher", System.Text.Encoding.UTF8.GetString(packages.Single(p => p.Identity.Id.EndsWith("X64")).Files
      .Single(f => f.RelativePath.Path == "assets/executables/launcher.exe").Bytes));
  }

  [Fact]
  public void FrontendIsNotPackedWithoutItsFilesOrWhenOneProcessorHasNone()
  {
    using var definition = new LifetimeDefinition();
    // One folder stays empty and the other gets a single file, to build the mixed location below.
    var empty = FileSystemPath.Parse(Directory.CreateTempSubdirectory().FullName);
    var full = FileSystemPath.Parse(Directory.CreateTempSubdirectory().FullName);
    File.WriteAllText((full / "a.txt").FullPath, "a");
    var logger = JetBrains.Util.Logging.Logger.GetLogger("test");
    // Packs with no input packages, so only the location varies. Result blocks and wraps any
    // failure in an AggregateException.
    ICollection<ProductBinaryPackageArtifact> Pack(RiderJavaPartLocation? location) => RiderFrontendPack.PackRiderFrontendBinaries(definition.Lifetime,
      new BuildVersionSuffix(""), new Optional<RiderJavaPartLocation>(location), new RiderSdkLicenseAgreementArtifact("agreement"),
      Array.Empty<InputPackage>(), Array.Empty<ExtractPackageRelativePath>(), null!, logger).Result;

    // With no frontend location given, nothing is packed.
    Assert.Empty(Pack(null));
    // Two folders joined by a semicolon, one of them empty, make packing throw
    // InvalidOperationException, which Result wraps.
    Assert.IsType<InvalidOperationException>(Assert.Throws<AggregateException>(() => Pack(new RiderJavaPartLocation($"{full};{empty}"))).InnerException);
  }

  [Fact]
  public void APackageTwoPlugInsNeedGoesIntoOneSharedSetOwnedByBoth()
  {
    // Builds an input package with version 1.0.0, the given dependency ids and no files.
    static InputPackage Package(string id, params string[] dependencies) =>
      new(new JetNugetPackage(new JetPackageIdentity(id, "1.0.0"), dependencies, Array.Empty<ImmutableFileItem>()));
    var main = new Subplatform(new SubplatformName("JetBrains.Rider.Product"), new[] { "JetBrains.Rider.Product" });
    // The product depends on Core; A depends on Core and Shared, and B only on Shared.
    var inputs = new[] { Package("JetBrains.Rider.Product", "Core"), Package("Core"), Package("JetBrains.A", "Core", "Shared"),
      Package("JetBrains.B", "Shared"), Package("Shared") };
    var a = new RiderBundledProductArtifact("A", new SubplatformName("A"), "plugins/a", true);
    var b = new RiderBundledProductArtifact("B", new SubplatformName("B"), "plugins/b", true);

    // The main subplatform owns only the product package, so dependencies decide where the rest
    // go.
    var (bundles, _) = RiderBundledProductTasks.ShuffleBundledProductsPackages(inputs, new[] { a, b },
      new AllAssembliesOnEverything(new[] { main }), JetBrains.Util.Logging.Logger.GetLogger("test"), Array.Empty<RiderProductWindowsPackagesArtifact>());
    var merged = RiderBundledProductTasks.MergeRuntimeSpecificBundledProductsPackages(bundles, JetBrains.Util.Logging.Logger.GetLogger("test"));

    // Shared is needed by A and B but not by the product, so it lands in the one set owned by
    // both; Core stays with the product.
    Assert.Equal(new[] { "Shared" }, merged.Single(m => m.OwnersSorted.Length == 2).PackageIdentities.Select(p => p.Id));
    // A's own set holds only its package: Core goes with the product and Shared into the joint
    // set.
    Assert.Equal(new[] { "JetBrains.A" }, merged.Single(m => m.OwnersSorted.SequenceEqual(new[] { a })).PackageIdentities.Select(p => p.Id));
  }

  [Fact]
  public void DepsJsonOfAPlugInPointsAtTheIdesSharedLibraryWhenTheInstallerFixesPaths()
  {
    // Builds a fake binaries folder with one library under the IDE's shared NetCore folder and
    // another local to the plug-in.
    var bin = FileSystemPath.Parse(Directory.CreateTempSubdirectory().FullName);
    Directory.CreateDirectory((bin / "lib/ReSharperHost/NetCore/a").FullPath);
    File.WriteAllText((bin / "lib/ReSharperHost/NetCore/a/Shared.dll").FullPath, "");
    Directory.CreateDirectory((bin / "plugins/dpa/DotFiles/NetCore").FullPath);
    File.WriteAllText((bin / "plugins/dpa/DotFiles/NetCore/Local.dll").FullPath, "");
    Directory.CreateDirectory((bin / "tools/profiler").FullPath);
    var deps = bin / "plugins/dpa/DotFiles/x.deps.json";
    // The deps.json fragment lists both libraries relative to the DotFiles folder, but only
    // Local.dll exists there.
    File.WriteAllText(deps.FullPath, "\"NetCore/a/Shared.dll\",\n\"NetCore/Local.dll\",\n");
    var logger = JetBrains.Util.Logging.Logger.GetLogger("test");

    // With no behaviour artifact the file is left as written.
    RiderInstallTasks.HackDepsJson(new ExtractPackagesToBinDir(), new ProductBinariesDirArtifact(bin), default, logger);
    Assert.Equal("\"NetCore/a/Shared.dll\",\n\"NetCore/Local.dll\",\n", File.ReadAllText(deps.FullPath));

    RiderInstallTasks.HackDepsJson(new ExtractPackagesToBinDir(), new ProductBinariesDirArtifact(bin),
      new Optional<ExtractPackagesToBinDirBehaviorArtifact>(new ExtractPackagesToBinDirBehaviorArtifact(HackBehavior.FixPathsInsteadOfExtraction)), logger);
    Assert.Equal("\"../../../lib/ReSharperHost/NetCore/a/Shared.dll\",\n\"NetCore/Local.dll\",\n", File.ReadAllText(deps.FullPath));
  }
}
