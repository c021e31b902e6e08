/*
 * Builds the Rider backend's deployable zip archives from NuGet input packages.
 * MakeRiderBackendArtifacts indexes the input packages by identity and starts two groups of
 * concurrent tasks: one per main package set, which extracts that set for its own runtime, and one
 * per bundled plugin set, which extracts for the OS runtime of the build machine. Each group is
 * zipped under a name built from the deployment naming scheme, and the main archives come first in
 * the combined result. The artifact classes carry the package identity sets, owners and runtime
 * that drive this. RiderJavaPartLocation stores two Windows folder paths as a single
 * semicolon-joined string.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Markup;
using JetBrains.Annotations;
using JetBrains.Application.BuildScript;
using JetBrains.Application.BuildScript.Compile.CodeSigning;
using JetBrains.Application.BuildScript.Install;
using JetBrains.Application.BuildScript.NuGetHelpers;
using JetBrains.Application.BuildScript.PreCompile.ManagedProjectsStuffing.DevKit;
using JetBrains.Application.BuildScript.PreCompile.ManagedProjectsStuffing.DevKit.Modes;
using JetBrains.Application.Build.License;
using JetBrains.Application.Install;
using JetBrains.Application.Threading.Tasks;
using JetBrains.Build;
using JetBrains.Build.Running;
using JetBrains.HabitatDetector;
using JetBrains.Lifetimes;
using JetBrains.Rider.Backend.Install;
using JetBrains.Util;
using JetBrains.Util.Reflection;
using JetBrains.Util.Storage;
using JetBrains.Util.Storage.Packages;
using JetBrains.Util.Threading;
using JetBrains.Util.Special;

namespace JetBrains.Rider.Product.Installer
{
    [BuildArtifact]
    [TypeConverter(typeof(SimpleTypeConverter<RiderJavaPartLocation>))]
    [ValueSerializer(typeof(SimpleValueSerializer<RiderJavaPartLocation>))]
    public class RiderJavaPartLocation
    {
        /// <summary>
        /// Folder of the Java part for Windows x64, taken from the first field of the serialized
        /// string.
        /// </summary>
        [NotNull] public readonly FileSystemPath RiderJavaPartFolderForWindowsX64;
        /// <summary>
        /// Folder of the Java part for Windows ARM64, taken from the second field.
        /// </summary>
        [NotNull] public readonly FileSystemPath RiderJavaPartFolderForWindowsArm64;

        /// <summary>
        /// Reverses ToString: the input must split on ';' into exactly two fields, so
        /// "C:\x64;C:\arm64" parses, while an input with no ';' or with two of them throws.
        /// </summary>
        public RiderJavaPartLocation([NotNull] string serialized)
        {
            var splitted = serialized.Split(';');
            if(splitted.Length != 2)
            {
                throw new InvalidOperationException("Failed to parse RiderJavaPartLocation");
            }
            RiderJavaPartFolderForWindowsX64 = FileSystemPath.Parse(splitted[0]);
            RiderJavaPartFolderForWindowsArm64 = FileSystemPath.Parse((splitted[1]));
        }
        public override string ToString()
        {
            // Output format is the one the constructor parses, so the type converter and value
            // serializer can round-trip the value.
            return $"{RiderJavaPartFolderForWindowsX64};{RiderJavaPartFolderForWindowsArm64}";
        }
    }

  public static class RiderPack
    {
        /// <summary>
        /// Name of the third-party libraries file that is rendered into every main archive.
        /// </summary>
        public static readonly RelativePath ThirdPartyLibsFileNameForRider = (RelativePath)"ThirdPartyLibraries.xml";

        /// <summary>
        /// Build step that returns one artifact per main package set and one per bundled set, with
        /// all main artifacts ahead of the bundled ones.
        /// </summary>
        [BuildStep]
        public static async Task<RiderInstaller.RiderArtifact[]> MakeRiderBackendArtifacts(
            Lifetime lifetime
            , [NotNull] InputPackage[] inputPackages
            , [NotNull] BuildVersionSuffix buildversuffix
            , [NotNull] DeployedFilesNamingScheme naming
            , [NotNull] IsModeAssert isModeAssert
            , [NotNull] RiderBundledProductsPackagesArtifact[] bundledPackages
            , [NotNull] RiderProductPackagesArtifact[] mainPackages
            , [NotNull] ThirdPartyLibrariesForProduct[] thirdpartylibs
            , [NotNull] IBuildTaskHost tasker
            , [CanBeNull] IAuthenticodeSigningService signer
            , BuildChainFlavor flavor
            , [NotNull] IAddFilesToDeploymentPackagings[] emitters
            , [NotNull] ILogger logger
        )
        {
            // The lookup lets several input packages share an identity. For an unknown identity
            // the indexer returns an empty sequence, so the decision about a missing or duplicate
            // package is left to SingleOrFirstOrDefaultErr and its message.
            var lookupInputPackages = inputPackages.ToLookup(nupkg => nupkg.GetPackageIdentity(),
                nupkg =>
                    nupkg.Package);

            async Task<RiderInstaller.RiderArtifact> MakeShippedBundledArtifact(
                [NotNull] RiderBundledProductsPackagesArtifact ownedpkgs)
            {
                // Yields through the build task host, under the step's lifetime, before the
                // extraction work starts.
                await tasker.Yield(lifetime);
                // Bundled sets are resolved the same way as main sets, but no array is
                // materialized here; the sequence goes straight to AsReadOnlyCollection.
                var nupkgsWithBins = ownedpkgs.PackageIdentities.SelectNotNull(x =>
                    (lookupInputPackages[x].SingleOrFirstOrDefaultErr(
                        $"Could not find the Input Package for the package {x}.")));
                // Bundled plugins are extracted for .NET Core on the operating system the build
                // runs on. The main sets below use their own runtime instead; this set's own
                // RuntimeId only affects the archive name.
                var bundlednupkgs = await ExtractFilesWithSymbolsAndNativesAsync(
                    nupkgsWithBins.AsReadOnlyCollection(),
                    (JetClrImplementation.NetCore, JetRuntimeId.OSRuntimeId));
                // The archive is named from the set's owners by
                // MakeBundledWhereToSaveUnderDeployDir, and the owner list is quoted into the
                // archive description.
                return new RiderInstaller.RiderArtifact(
                    Compression.ZipCompress(
                        MakeBundledWhereToSaveUnderDeployDir(ownedpkgs),
                        bundlednupkgs.WhereNotNull(), logger,
                        $"Rider Bundled Plugin for {ownedpkgs.OwnersSorted.QuoteListIfNeeded()}"));
            }

            // Starts one async task per main package set and joins them with ContinueWhenCatchAll,
            // which is given the logger.
            Task<RiderInstaller.RiderArtifact[]> CreateMainRiderArtifacts()
            {
                return mainPackages.Select(async ownedpkgs =>
                    {
                        await tasker.Yield(lifetime);
                        // ToArray materializes the resolved packages before extraction, because
                        // extraction needs a read-only collection.
                        var nupkgsWithBins = ownedpkgs.PackageIdentities.SelectNotNull(x =>
                            (lookupInputPackages[x].SingleOrFirstOrDefaultErr(
                                $"Could not find the Input Package for the package {x}."))).ToArray();
                        IEnumerable<ImmutableFileItem> nupkgs = await ExtractFilesWithSymbolsAndNativesAsync(nupkgsWithBins,
                            (JetClrImplementation.NetCore, ownedpkgs.RuntimeId));

                        // The third-party file is rendered again for each runtime's archive. It is
                        // wrapped in logger.Catch, and the combined file list goes through
                        // WhereNotNull before it is zipped.
                        return new RiderInstaller.RiderArtifact(
                            Compression.ZipCompress(
                                MakeWhereToSaveUnderHostDir_RuntimeId(ownedpkgs.RuntimeId),
                                nupkgs.Concat(
                                        logger.Catch(() =>
                                            ThirdPartyUtils.RenderThirdPartyLibsFile("Rider", ThirdPartyLibsFileNameForRider,
                                                "urn:schemas-jetbrains-com:rider-third-party-libraries", thirdpartylibs,
                                                logger)))
                                    .WhereNotNull(), logger,
                                $"Rider Main .NET Files Without Bundled Plugins For {ownedpkgs.RuntimeId}"));
                    })
                    .ContinueWhenCatchAll(logger);
            }

            // Builds the bundled archive path from parts in this order: company,
            // "BundledReSharperHostPlugin", then "SupplementaryPackages" only when there is more
            // than one owner, then the owner product names in upper camel case joined by "_", then
            // the runtime id if one is set, the full marketing version and a "zip" extension. With
            // two owners, for example, both names appear joined by "_", after the extra segment.
            RelativePath MakeBundledWhereToSaveUnderDeployDir(
                [NotNull] RiderBundledProductsPackagesArtifact ownerset)
            {
                var constructed = naming.CompanyName()
                    .Name("BundledReSharperHostPlugin");
                if(ownerset.OwnersSorted.HasMultiple())
                    constructed = constructed.Name("SupplementaryPackages");
                constructed = constructed.Name(ownerset.OwnersSorted
                    .Select(product => product.ProductName.MakeUpperCamelCaseName()).AggregateString("_"));
                
                if (ownerset.RuntimeId != null)
                {
                    constructed = constructed.Name(ownerset.RuntimeId.ToString());
                }

                constructed = constructed
                    .FullMarketingVersion()
                    .Extension("zip");
                return constructed.Render();
            }

            RelativePath MakeWhereToSaveUnderHostDir_RuntimeId([NotNull] JetRuntimeId rid)
            {
                return naming.CompanyName()
                    .Name("ReSharperHost")
                    .Name(rid.ToString())
                    .FullMarketingVersion()
                    .Extension("zip")
                    .Render();
            }

            // Creates an [ ImmutableFileItem[] ] representation of extracted nuget packages
            async Task<ImmutableArray<ImmutableFileItem>> ExtractFilesWithSymbolsAndNativesAsync(
                [NotNull] IReadOnlyCollection<IJetNugetPackage> nupkgsWithBins,
                (JetClrImplementation, JetRuntimeId) runtime)
                => await NugetHelpersShell.ExtractFilesWithSymbolsAndNativesAsync(lifetime, 
                    nupkgsWithBins, inputPackages, runtime, isModeAssert, emitters, 
                    tasker, logger);

            // Main tasks are started before the bundled ones and both groups run at once. Main is
            // awaited first only to fix the result order.
            var mainArtifactsTask = CreateMainRiderArtifacts();
            logger.Info($"Considering products for shipping as bundled plugins: {bundledPackages.QuoteSetIfNeeded()}.");
            var bundledArtifactsTask = bundledPackages.Select(MakeShippedBundledArtifact)
                .ContinueWhenCatchAll(logger);

            var mainArtifacts = await mainArtifactsTask;
            var bundledArtifacts = await bundledArtifactsTask;
            // Puts the bundled artifacts after the main ones in one array.
            return ArrayUtil.Add(mainArtifacts, bundledArtifacts);
        }
    }

    /// <summary>
    /// A set of package identities paired with a runtime that must not be null; ToString prints the
    /// lone identity when there is one, otherwise the quoted set.
    /// </summary>
    public class RiderProductPackagesBaseArtifact
    {
        public readonly ImmutableHashSet<JetPackageIdentity> PackageIdentities;
        public readonly JetRuntimeId RuntimeId;

        public RiderProductPackagesBaseArtifact([NotNull] ImmutableHashSet<JetPackageIdentity> packageIdentities, [NotNull] JetRuntimeId runtimeId)
        {
            // Null arguments are rejected here, so later code can read both fields without checks.
            PackageIdentities = packageIdentities ?? throw new ArgumentNullException(nameof(packageIdentities));
            RuntimeId = runtimeId ?? throw new ArgumentNullException(nameof(runtimeId));
        }

        public override string ToString()
        {
            return PackageIdentities.IsSingle() ? PackageIdentities.Single().ToString() : PackageIdentities.QuoteSetIfNeeded().ToString();
        }
    }
    
    /// <summary>
    /// Many instances can exist; MakeRiderBackendArtifacts receives them all as the mainPackages
    /// array.
    /// </summary>
    [BuildArtifact(Cardinality.Multiple)]
    public class RiderProductPackagesArtifact : RiderProductPackagesBaseArtifact
    {
        public RiderProductPackagesArtifact([NotNull] ImmutableHashSet<JetPackageIdentity> packageIdentities, [NotNull] JetRuntimeId runtimeId) : base(packageIdentities, runtimeId)
        {
        }
    }
    
    /// <summary>
    /// Windows-specific main set, which reaches the archive step only through
    /// AsRiderProductPackages.
    /// </summary>
    [BuildArtifact(Cardinality.Multiple)]
    public class RiderProductWindowsPackagesArtifact : RiderProductPackagesBaseArtifact
    {
        public RiderProductWindowsPackagesArtifact([NotNull] ImmutableHashSet<JetPackageIdentity> packageIdentities, [NotNull] JetRuntimeId runtimeId) : base(packageIdentities, runtimeId)
        {
        }
        
        /// <summary>
        /// Converts each Windows set into a general main set and carries its identities and runtime
        /// over unchanged, so the Windows sets are packaged through the same step.
        /// </summary>
        [BuildStep]
        public static RiderProductPackagesArtifact[] AsRiderProductPackages(RiderProductWindowsPackagesArtifact[] mainPackages)
        {
            return mainPackages.Select(x => new RiderProductPackagesArtifact(x.PackageIdentities, x.RuntimeId)).ToArray();
        }
    }
    
    /// <summary>
    /// Bundled set base: the owning products in sorted order, their package identities, and a
    /// runtime that may be null.
    /// </summary>
    public class RiderBundledProductsPackagesBaseArtifact
    {
        public readonly ImmutableArray<RiderBundledProductArtifact> OwnersSorted;
        public readonly ImmutableHashSet<JetPackageIdentity> PackageIdentities;
        /// <summary>
        /// When this is null, MakeBundledWhereToSaveUnderDeployDir leaves the runtime segment out
        /// of the archive name.
        /// </summary>
        [CanBeNull] public readonly JetRuntimeId RuntimeId;

        public RiderBundledProductsPackagesBaseArtifact(ImmutableArray<RiderBundledProductArtifact> ownersSorted, [NotNull] ImmutableHashSet<JetPackageIdentity> packageIdentities, [CanBeNull] JetRuntimeId runtimeId)
        {
            // EmptyIfNull turns a default ImmutableArray into an empty one, so HasMultiple and
            // Select in the naming code can run on it.
            OwnersSorted = ownersSorted.EmptyIfNull();
            PackageIdentities = packageIdentities ?? throw new ArgumentNullException(nameof(packageIdentities));
            RuntimeId = runtimeId;
        }

        public override string ToString()
        {
            return PackageIdentities.IsSingle() ? PackageIdentities.Single().ToString() : PackageIdentities.QuoteSetIfNeeded().ToString();
        }
    }
    
    /// <summary>
    /// Adds no members of its own, only a separate artifact type of multiple cardinality over the
    /// bundled base.
    /// </summary>
    [BuildArtifact(Cardinality.Multiple)]
    public class MergeableRiderBundledProductsPackagesArtifact : RiderBundledProductsPackagesBaseArtifact
    {
        public MergeableRiderBundledProductsPackagesArtifact(ImmutableArray<RiderBundledProductArtifact> ownersSorted, [NotNull] ImmutableHashSet<JetPackageIdentity> packageIdentities, [CanBeNull] JetRuntimeId runtimeId) : base(ownersSorted, packageIdentities, runtimeId)
        {
        }
    }
}
