using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Xml.Linq;
using System.Globalization;
using System.Threading.Tasks;
using JetBrains.Annotations;
using JetBrains.Application.BuildScript.Install.Hacks;
using JetBrains.Application.BuildScript;
using JetBrains.Application.BuildScript.Application.Eula;
using JetBrains.Application.BuildScript.Compile;
using JetBrains.Application.BuildScript.PackageSpecification;
using JetBrains.Application.BuildScript.Solution;
using JetBrains.Application.Components;
using JetBrains.Application.Install.RiderInstaller;
using JetBrains.Application.Threading.Tasks;
using JetBrains.Lifetimes;
using JetBrains.Rider.Backend.BuildScript;
using JetBrains.Util;
using JetBrains.Util.Special;
using JetBrains.Util.Storage;
using JetBrains.Util.Storage.Packages;
using JetBrains.Util.Threading;
using NuGet.Packaging;
using GeneralUtil = JetBrains.Util.Special.GeneralUtil;
using JetBrains.Build;
using JetBrains.Application.BuildScript.NuGetHelpers;
using JetBrains.Diagnostics.StringInterpolation;

namespace JetBrains.Rider.Product.Installer
{
  public static class RiderFrontendPack
  {
    public static readonly SubplatformName RiderFrontendSubplatfromName = new((RelativePath)@"Rider\Frontend");

    [BuildStep]
    public static async Task<ICollection<ProductBinaryPackageArtifact>> PackRiderFrontendBinaries(
      Lifetime lifetime,
      BuildVersionSuffix buildversuffix,
      Optional<RiderJavaPartLocation> riderJavaPartLocation,
      RiderSdkLicenseAgreementArtifact riderSdkLicenseAgreementArtifact,
      [ArtifactConsumer(Tag = AllMemberAssembliesCollectorTag.PackageBuildAndSign)]
      InputPackage[] inputs,
      [ArtifactConsumer] ExtractPackageRelativePath[] extractPackageRelativePaths,
      ITaskHost tasker,
      ILogger logger)
    {
      // Without the Java part location there is nothing to collect, so the step yields no packages
      // instead of failing the build.
      if (riderJavaPartLocation.IsNull)
      {
        logger.Warn("RiderJavaPartLocation artifact is not provided. Skip the step.");
        return EmptyList<ProductBinaryPackageArtifact>.Instance;
      }
      return await MakeRiderFrontendPackagesFromFolder(lifetime, riderJavaPartLocation.NotNull, buildversuffix,
        riderSdkLicenseAgreementArtifact, inputs, extractPackageRelativePaths, tasker, logger);
    }
  
    static async Task<Dictionary<RelativePath, (FileFromNugetPackage<InputPackage> origin, RelativePath destination)>>
      PrepareSkipListAsync(ExtractPackageRelativePath[] extractPackageRelativePaths,
        InputPackage[] inputs, OuterLifetime lifetime, ITaskHost tasker, ILogger logger)
    {
      var customFoldersPerPackage = extractPackageRelativePaths.ToLookup(eprp => eprp.PackageIdentity, eprp => eprp.FolderToExtract);
      // Only packages with at least one custom extract folder are opened, since packages installed
      // to their default place never overlap the frontend layout.
      var inputPackagesModifiedInstall = inputs.Where(pkg => !customFoldersPerPackage[pkg.GetPackageIdentity()].IsEmpty()).ToList();
      logger.Verbose( // NOTE: logging a nested dictionary.
        $"Preparing the list of files from Rider installer dumps to skip from being packaged into frontend packages. Based on {nameof(ExtractPackageRelativePath)} list {customFoldersPerPackage.Select(g => $"Pkg {g.Key.ToSlashString()} -> {g.QuoteSetIfNeeded()}").QuoteSetIfNeeded()}, will be listing files to be extarcted from packages {inputPackagesModifiedInstall.QuoteSetIfNeeded()}."
      );
      
      var inputPackagesFilesCaptured = await NugetHelpersShell.ExtractBinDirFilesFromPackagesCoreAsync(lifetime, inputPackagesModifiedInstall, tasker);
      
      var backendOwnedFilesToSkip = new Dictionary<RelativePath, (FileFromNugetPackage<InputPackage> origin, RelativePath destination)>();
      foreach (var meta in inputPackagesFilesCaptured)
      {
        foreach (var folderPath in customFoldersPerPackage[meta.Package.GetPackageIdentity()])
        {
          // The skip key is the install folder joined with the file's path inside the package,
          // which matches the frontend-relative path that LiftFolderAndGitFiles looks up.
          var destinationPath = folderPath / meta.EffectivePath;
          // A later package or folder that yields the same destination overwrites the earlier
          // entry, so only the last origin is kept and logged.
          backendOwnedFilesToSkip[destinationPath] = (meta, folderPath);
        }
      }
      // Entries are sorted by destination path and numbered, so the verbose log has a stable order
      // between runs.
      var xrv = new XElement("SkippedFiles", backendOwnedFilesToSkip.OrderBy(pair=>pair.Key)
        .Select((pair, index) => new XElement("Skip",
          new XAttribute("Num", index.ToString("N0", CultureInfo.InvariantCulture)), 
          new XAttribute("File", pair.Key.FullPath), 
          new XAttribute("FromPackage", pair.Value.origin.Package.GetPackageIdentity().ToSlashString()), 
          new XAttribute("InstalledTo", pair.Value.destination.FullPath))
      ));
      logger.Verbose($"Will be skipping these files:\n{xrv}");
      return backendOwnedFilesToSkip;
    }

    static async Task<ICollection<ProductBinaryPackageArtifact>> MakeRiderFrontendPackagesFromFolder(OuterLifetime lifetime,
      RiderJavaPartLocation javapart,
      [NotNull] BuildVersionSuffix buildversuffix,
      [NotNull] RiderSdkLicenseAgreementArtifact riderSdkLicenseAgreementArtifact,
      InputPackage[] inputs, ExtractPackageRelativePath[] extractPackageRelativePaths, ITaskHost tasker,
      [NotNull] ILogger logger)
    {
      try
      {
        logger.Info($"Collecting Rider frontend files from {javapart.GetType().Name} {javapart.QuoteIfNeeded()}.");
        
        var backendOwnedFilesToSkip = await PrepareSkipListAsync(extractPackageRelativePaths, inputs, lifetime, tasker, logger);

        var filesX64 = LiftFolderAndGitFiles(javapart.RiderJavaPartFolderForWindowsX64, backendOwnedFilesToSkip, logger);
        var filesArm64 = LiftFolderAndGitFiles(javapart.RiderJavaPartFolderForWindowsArm64, backendOwnedFilesToSkip, logger);
        
        // An empty side would make the intersection empty, turning every file of the other side
        // into an architecture-specific one; failing here stops such a lopsided split from being
        // packaged.
        if (filesX64.IsEmpty || filesArm64.IsEmpty) 
          throw new InvalidOperationException("At least one folder has no files in it, see logs for file lists.");
        
        // The split relies on ImmutableFileItem equality: a file counts as common only if both
        // folders hold an equal item under the same package path, otherwise it lands in each
        // architecture's own set.
        var filesCommon = filesX64.Intersect(filesArm64).ToImmutableArray();
        var filesX64specific = filesX64.Except(filesCommon).ToImmutableArray();
        var filesArm64specific = filesArm64.Except(filesCommon).ToImmutableArray();
        logger.Verbose($"Rider Frontend packages, files shared by all platform-specific deployments: {filesCommon.QuoteSetIfNeeded()}");
        logger.Verbose($"Rider Frontend packages, files specific to X64: {filesX64specific.QuoteSetIfNeeded()}");
        logger.Verbose($"Rider Frontend packages, files specific to ARM64: {filesArm64specific.QuoteSetIfNeeded()}");

        // A null runtime id marks the shared set, which becomes the SupplementaryPackages package
        // with no runtime ids in its metadata.
        var packagesArraysResult = await (new[] { (filesCommon, (JetRuntimeId?)null), (filesX64specific, JetRuntimeId.WindowsX64), (filesArm64specific, JetRuntimeId.WindowsArm64) }).
          SelectAsyncOnTaskHostAsync(
          lifetime,
          tasker,
          logger,
          async fileset => ArrayUtil.WhereNotNull(ImmutableArray.Create(MakeRiderFrontendPackage(fileset.Item1, buildversuffix, riderSdkLicenseAgreementArtifact, fileset.Item2, logger))));

        var packages = ArrayUtil.Flatten(packagesArraysResult);
        logger.Info($"Full set of Rider frontend packages created: {packages.QuoteSetIfNeeded()}.");
        return packages;
      }
      catch (Exception e)
      {
        logger.Error(e, $"Failed to make Rider frontend package on {javapart.GetType().Name} given as {javapart.QuoteIfNeeded()}.");
        throw;
      }
      return EmptyList<ProductBinaryPackageArtifact>.Instance;
    }

    static ImmutableArray<ImmutableFileItem> LiftFolderAndGitFiles(FileSystemPath dir,
      Dictionary<RelativePath, (FileFromNugetPackage<InputPackage> origin, RelativePath destination)> backendOwnedFilesToSkip, ILogger logger)
    {
      var filesPartsBuilder = ImmutableArray.CreateBuilder<ImmutableFileItem>();
      var skippedFiles = new List<RelativePath>();
      // Only files are taken; directories are walked but leave no entry of their own, so empty
      // folders are not packaged.
      foreach (var record in dir.GetChildren(null, PathSearchFlags.RecurseIntoSubdirectories))
      {
        if (record.IsFile)
        {
          if (backendOwnedFilesToSkip.ContainsKey(record.RelativePath)) skippedFiles.Add(record.RelativePath);
          else
          {
            // Paths are re-rooted under the executables asset folder only after the skip check, so
            // skip-list keys are matched against the path relative to the scanned folder, not the
            // in-package path.
            var fileItem = ImmutableFileItem.CreateFromDisk(record.GetAbsolutePath()).WithRelativePath(PackageFileRole.AssetsExecutables.GetBaseFolderInPackage() / record.RelativePath);
            filesPartsBuilder.Add(fileItem);
          }
        }
      }
      // Sorting gives each package a deterministic file order regardless of the order the file
      // system enumerates them.
      filesPartsBuilder.Sort();
      logger.Verbose($"Lifted the set of files from dir {dir.QuoteIfNeeded()}: {filesPartsBuilder.QuoteListIfNeeded()}.");
      logger.Verbose(
        $"Because of known Rider bundled plugin backends, skipped these files from {dir.QuoteIfNeeded()} (NOTE: see prior logs for folders and full list of skippable files with their origins): {skippedFiles.QuoteSetIfNeeded()}.");
      return filesPartsBuilder.DrainToImmutable();
    }

    static ProductBinaryPackageArtifact? MakeRiderFrontendPackage(ImmutableArray<ImmutableFileItem> files,
      BuildVersionSuffix buildversuffix, RiderSdkLicenseAgreementArtifact riderSdkLicenseAgreementArtifact,
      JetRuntimeId? runtimeId, ILogger logger)
    {
      try
      {

        var builder = new PackageBuilder();
        var pkgId = AllAssembliesLocator.GetSubplatformPackageId(RiderFrontendSubplatfromName, "JetBrains");
        var semver = buildversuffix.ToSemanticVersion(WaveInfoEx.GetDefaultSubplatformVersion(WaveInfo.Current))!;
        // The id suffix tells the packages apart, for example the shared one ends in
        // SupplementaryPackages and the x64 one ends in the WindowsX64 runtime id text.
        builder.Id = pkgId + "." + (runtimeId?.ToString() ?? "SupplementaryPackages");
        builder.Version = semver.ToNuGet4Version();
        builder.MinClientVersion = NugetApplicationPackageConvention.Const.Version.PackageMinNugetClientVersion;
        builder.Title = builder.Description = $"{(builder.Id + ".Package").Replace('.', ' ')} Version {semver}";
        builder.Authors.Add("Examplesoft");
        builder.Owners.Add("Examplesoft s.r.o.");
        builder.ProjectUrl = new Uri("https://www.examplesoft.example", UriKind.Absolute);
        builder.RequireLicenseAcceptance = false;
        builder.Copyright = "Examplesoft s.r.o.";
        builder.SetLicense(riderSdkLicenseAgreementArtifact, true);
        var metadata = new JetPackageMetadata() { Spec = new JetSubplatformSpec() { BinaryPackageFor = "Rider", BinaryPackageRuntimeIds = runtimeId== null ? null : new string[] { runtimeId.ToString() } } };
        // The Jet package metadata is carried in the release notes text, appended after a line
        // break to whatever is already there.
        builder.ReleaseNotes += "\n" + metadata.ConvertToString(); // release notes here contain Jet package metadata
        // This only warns; files carrying Jet metadata still get packaged.
        AssertNoPackagesCaptured(files, logger);
        builder.Files.AddRange(files.Select(fi=>new SimpleFileItemPackageFile(fi)));
        // Dependency groups are cleared so the package declares no dependencies.
        builder.DependencyGroups.Clear();

        var nugetPackage = JetNugetPackages.FromPackageBuilder(builder);
        var outpkg = new ProductBinaryPackageArtifact(nugetPackage);
        logger.Verbose($"Rider frontend package {nugetPackage} created. Nuget size: {nugetPackage.GetNupkgFileItem().FileContent.Length:N0} bytes. Files: {builder.Files.QuoteSetIfNeeded()}.");
        return outpkg;
      }
      catch (Exception e) 
      {
        logger.Error(e, "Failed to make Rider frontend package.");
        throw;
      }
      return null;
    }

    static void AssertNoPackagesCaptured(ImmutableArray<ImmutableFileItem> files, ILogger logger)
    {
      foreach (ImmutableFileItem f in files)
      {
        // The extension check ignores case, so metadata files are found whatever their letter case
        // on disk.
        if (f.RelativePath.FullPath.EndsWith(NugetApplicationPackageConvention.Const.Extension.JetMetadataInNugetFileExt, StringComparison.OrdinalIgnoreCase))
          logger.Warn($"The file {f.QuoteIfNeeded()} should not be packaged into the Rider Frontend synthetic subplatform package for the DotUltimate installer because it's the package Jet Metadata file from an existing package. This probably means that some regular package got accidentally treated as if a Java frontend part (e.g. backend part of some bundled plugin). The Ultimate installer installs regular packages in the normal way (though onto custom paths to match the Rider installer layout) and should not be carrying them in Frontent packages.");
      }
    }
  }
}
