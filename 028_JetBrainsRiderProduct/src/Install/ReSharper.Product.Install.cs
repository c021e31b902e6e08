/*
 * Adds the Windows install steps for the Rider product. One step maps each package to the relative
 * folder it is extracted into. One describes shell integration: file and folder associations plus
 * the launcher location. One picks the backend executable for native image generation. One
 * rewrites `NetCore/...` references inside extracted `*.deps.json` files so they point at where
 * each assembly actually lies. Each public method is a `[BuildStep]` that takes its inputs as
 * parameters and returns an artifact. The only shared state is the regex and the folder-name
 * constant used by the deps.json step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using JetBrains;
using JetBrains.Application.BuildScript;
using JetBrains.Application.BuildScript.Application;
using JetBrains.Application.BuildScript.Install;
using JetBrains.Application.BuildScript.Install.Hacks;
using JetBrains.Application.BuildScript.Install.Launcher;
using JetBrains.Application.Components;
using JetBrains.Application.Install.Ngen;
using JetBrains.Build;
using JetBrains.Diagnostics;
using JetBrains.Rider.Backend.BuildScript;
using JetBrains.Rider.Backend.Install;
using JetBrains.Rider.Product.BuildScript;
using JetBrains.Rider.Product.Installer;
using JetBrains.Util;
using JetBrains.Util.DevEnv;
using JetBrains.Util.Special;
using JetBrains.Util.Storage.Packages;

namespace JetBrains.Rider.Product.Install
{
  /// <summary>
  /// Stateless holder of build steps; none of the methods calls another.
  /// </summary>
  public static class RiderInstallTasks
  {
    /// <summary>
    /// Builds one extract entry per package identity in three groups. Main packages for the current
    /// OS go to the Rider dot-files folder. Bundled packages with a single owner go to that owner's
    /// folder. Bundled packages with several owners go to the common plugins folder. The result
    /// keeps that group order.
    /// </summary>
    [BuildStep]
    public static IEnumerable<ExtractPackageRelativePath> DefinePackagesLayout(RiderProductWindowsPackagesArtifact[] mainPackages,
      RiderBundledProductsWindowsPackagesArtifact[] bundledPackages, ILogger logger)
    {
      var packages = new List<ExtractPackageRelativePath>();

      // `SingleOrDefault` throws if two main artifacts share the OS runtime id; it yields null if
      // none does, and then the main group is skipped.
      var productCoreRiderPairs = mainPackages.SingleOrDefault(x => x.RuntimeId == JetRuntimeId.OSRuntimeId);
      // Bundled artifacts with a null `RuntimeId` are kept alongside the ones built for the
      // current OS runtime; artifacts for any other runtime are dropped.
      var litePackages = bundledPackages
        .Where(x => x.RuntimeId == null || x.RuntimeId == JetRuntimeId.OSRuntimeId)
        .ToArray();

      if (productCoreRiderPairs != null)
      {
        logger.Verbose(
          $"Defining packages extract folder for Rider to {RiderLocations.DotFilesFolder}. "        +
          $"Packages: {productCoreRiderPairs.PackageIdentities.QuoteSetIfNeeded()}.");
        packages.AddRange(productCoreRiderPairs.PackageIdentities
          .Select(id => new ExtractPackageRelativePath(id, RiderLocations.DotFilesFolder)));
      }

      // For example, a pair whose `OwnersSorted` holds just owner X has every identity mapped to
      // `X.DotFilesFolder`.
      foreach (var pair in litePackages.Where(pair => pair.OwnersSorted.IsSingle()))
      {
        // `Single()` cannot throw here because the filter above kept only pairs with exactly one
        // owner.
        var bundled = pair.OwnersSorted.Single();
        logger.Verbose(
          $"Defining packages extract folder for {bundled} to {bundled.DotFilesFolder}. "        +
          $"Packages: {pair.PackageIdentities.QuoteSetIfNeeded()}.");
        packages.AddRange(pair.PackageIdentities
          .Select(id => new ExtractPackageRelativePath(id, bundled.DotFilesFolder)));
      }

      // Packages claimed by several owners land in one shared folder rather than under any single
      // owner's folder. A pair whose owner list passes neither filter gets no entry at all.
      foreach (var pair in litePackages.Where(pair => pair.OwnersSorted.HasMultiple()))
      {
        logger.Verbose(
          $"Defining packages extract folder for {pair.OwnersSorted.QuoteListIfNeeded()} "     +
          $"to {RiderLocations.PluginsCommonDotFilesFolder}. "  +
          $"Packages: {pair.PackageIdentities.QuoteSetIfNeeded()}.");
        packages.AddRange(pair.PackageIdentities
          .Select(id => new ExtractPackageRelativePath(id, RiderLocations.PluginsCommonDotFilesFolder)));
      }

      return packages;
    }

    /// <summary>
    /// Describes how the launcher integrates with the Windows shell: product identity and version,
    /// file associations, folder context-menu entries and the launcher path.
    /// </summary>
    [BuildStep]
    public static StandaloneLauncherHostOsIntegration
      DefineOsIntegration()
    {
      var appName = "JetBrains Rider";
      // Used below as the label for both folder context-menu entries.
      var iconFor = $"Open Folder as {appName} Project";

      // Entries given a second argument also register a type description ("Solution" or
      // "Project"); the rest register only an icon. Several extensions share one icon file, e.g.
      // all ASP.NET page types use `aspnet.ico`.
      var slnAssoc = new[]
      {
        FileAssociationEntry.RegisterAssociation(".sln",   $"{appName} Solution",
          iconFilePath: RelativePath.Parse("resources/icons/sln.ico")),
        FileAssociationEntry.RegisterAssociation(".cs",
          iconFilePath: RelativePath.Parse("resources/icons/cs.ico")),
        FileAssociationEntry.RegisterAssociation(".vb",
          iconFilePath: RelativePath.Parse("resources/icons/vb.ico")),
        FileAssociationEntry.RegisterAssociation(".fs",
          iconFilePath: RelativePath.Parse("resources/icons/fs.ico")),
        FileAssociationEntry.RegisterAssociation(".fsi",
          iconFilePath: RelativePath.Parse("resources/icons/fsx.ico")),
        FileAssociationEntry.RegisterAssociation(".fsx",
          iconFilePath: RelativePath.Parse("resources/icons/fsx.ico")),
        FileAssociationEntry.RegisterAssociation(".xaml",
          iconFilePath: RelativePath.Parse("resources/icons/bxaml.ico")),
        FileAssociationEntry.RegisterAssociation(".asax",
          iconFilePath: RelativePath.Parse("resources/icons/aspnet.ico")),
        FileAssociationEntry.RegisterAssociation(".ascx",
          iconFilePath: RelativePath.Parse("resources/icons/aspnet.ico")),
        FileAssociationEntry.RegisterAssociation(".ashx",
          iconFilePath: RelativePath.Parse("resources/icons/aspnet.ico")),
        FileAssociationEntry.RegisterAssociation(".asmx",
          iconFilePath: RelativePath.Parse("resources/icons/aspnet.ico")),
        FileAssociationEntry.RegisterAssociation(".aspx",
          iconFilePath: RelativePath.Parse("resources/icons/aspnet.ico")),
        FileAssociationEntry.RegisterAssociation(".axd",
          iconFilePath: RelativePath.Parse("resources/icons/aspnet.ico")),
        FileAssociationEntry.RegisterAssociation(".master",
          iconFilePath: RelativePath.Parse("resources/icons/master.ico")),
        FileAssociationEntry.RegisterAssociation(".cshtml",
          iconFilePath: RelativePath.Parse("resources/icons/cshtml.ico")),
        FileAssociationEntry.RegisterAssociation(".targets", $"{appName} Project",
          iconFilePath: RelativePath.Parse("resources/icons/msbuild.ico")),
        FileAssociationEntry.RegisterAssociation(".props",   $"{appName} Project",
          iconFilePath: RelativePath.Parse("resources/icons/msbuild.ico")),
        FileAssociationEntry.RegisterAssociation(".tasks",   $"{appName} Project",
          iconFilePath: RelativePath.Parse("resources/icons/msbuild.ico")),
        FileAssociationEntry.RegisterAssociation(".overridetasks",   $"{appName} Project",
          iconFilePath: RelativePath.Parse("resources/icons/msbuild.ico")),
        FileAssociationEntry.RegisterAssociation(".csproj",  $"{appName} Project",
          iconFilePath: RelativePath.Parse("resources/icons/csproj.ico")),
        FileAssociationEntry.RegisterAssociation(".vbproj",  $"{appName} Project",
          iconFilePath: RelativePath.Parse("resources/icons/vbproj.ico")),
        FileAssociationEntry.RegisterAssociation(".fsproj",  $"{appName} Project",
          iconFilePath: RelativePath.Parse("resources/icons/fsproj.ico")),
        FileAssociationEntry.RegisterAssociation(".hiveproj", $"{appName} Project",
          iconFilePath: RelativePath.Parse("resources/icons/sqlproj.ico")),
        FileAssociationEntry.RegisterAssociation(".usqlproj", $"{appName} Project",
          iconFilePath: RelativePath.Parse("resources/icons/sqlproj.ico")),
        FileAssociationEntry.RegisterAssociation(".sfproj",  $"{appName} Project",
          iconFilePath: RelativePath.Parse("resources/icons/azureproj.ico")),
        FileAssociationEntry.RegisterAssociation(".shproj",  $"{appName} Project",
          iconFilePath: RelativePath.Parse("resources/icons/shproj.ico")),
        FileAssociationEntry.RegisterAssociation(".jsproj",  $"{appName} Project",
          iconFilePath: RelativePath.Parse("resources/icons/jsproj.ico")),
        FileAssociationEntry.RegisterAssociation(".ccproj",  $"{appName} Project",
          iconFilePath: RelativePath.Parse("resources/icons/azureproj.ico")),
        FileAssociationEntry.RegisterAssociation(".njsproj", $"{appName} Project",
          iconFilePath: RelativePath.Parse("resources/icons/njsproj.ico")),
        FileAssociationEntry.RegisterAssociation(".wapproj", $"{appName} Project",
          iconFilePath: RelativePath.Parse("resources/icons/wapproj.ico")),
        FileAssociationEntry.RegisterAssociation(".sqlproj", $"{appName} Project",
          iconFilePath: RelativePath.Parse("resources/icons/sqlproj.ico")),
        FileAssociationEntry.RegisterAssociation(".asaproj", $"{appName} Project",
          iconFilePath: RelativePath.Parse("resources/icons/azureproj.ico")),
        FileAssociationEntry.RegisterAssociation(".deployproj", $"{appName} Project",
          iconFilePath: RelativePath.Parse("resources/icons/azureproj.ico")),
      };
      
      // All file associations are dropped when `EnumInstalledVs` finds any installed Visual
      // Studio. The folder context-menu entries are registered either way.
      return new StandaloneLauncherHostOsIntegration(
        new ProductNameAndVersionArtifact(
          "JetBrains",
          "JetBrains s.r.o.",
          "Rider",
          GlobalDefines.SemanticVersion),
        GlobalDefines.FullMarketingVersionString,
        fileAssociationEntries:
        DevenvHostDiscovery.EnumInstalledVs().Any()
          ? EmptyArray<FileAssociationEntry>.Instance
          : slnAssoc,
        directoryAssociationEntries: new[]
        {
          DirectoryAssociationEntry.FolderContextMenu(iconFor),
          DirectoryAssociationEntry.FolderBackgroundContextMenu(iconFor)
        },
        ensureFileAssociations:     true,
        launcherLocations: new[]
        {
          new StandaloneLauncherHostOsIntegration.LauncherLocation
          {
            // Only a single launcher location is declared, for the Windows x64 runtime.
            MsilableRuntimeId   = new JetMsilableRuntimeId(JetRuntimeId.WindowsX64),
            PathRelativeToPackage = RiderLocations.WindowsLauncher64
          }
        });
    }
    
    /// <summary>
    /// Returns a list with at most one entry: the backend executable in the host dot-files folder
    /// of the binaries directory.
    /// </summary>
    [BuildStep]
    public static ICollection<AssemblyToNgenInstallArtifact> ProvideAssembliesToNgen(
      ExtractPackagesToBinDir extractToBinDir, [NotNull] ProductBinariesDirArtifact binDir, ILogger logger)
    {
      // Explicit guard despite `[NotNull]`, so a null argument fails here rather than at the path
      // join below.
      if (binDir == null) throw new ArgumentNullException(nameof(binDir));

      var hostFolder = binDir.ProductBinariesDir / RiderLocations.DotFilesFolder;
      // `pluginsFolder` appears only in the log message; nothing under it is added to the list.
      var pluginsFolder = binDir.ProductBinariesDir / RiderLocations.PluginsFolder;

      logger.Verbose($"Collecting assemblies to ngen in {hostFolder.QuoteIfNeeded()} and {pluginsFolder.QuoteIfNeeded()}");
      var result = new List<AssemblyToNgenInstallArtifact>();
      logger.CatchWarn(() =>
        {
          var magicHost = hostFolder / "Rider.Backend.exe";
          // When the executable is missing, a warning is logged that includes the `Exists` value,
          // and the empty list is returned.
          if (magicHost.ExistsFile)
          {
            result.Add(new AssemblyToNgenInstallArtifact(magicHost));
          }
          else
            logger.Warn($"File {magicHost.QuoteIfNeeded()} is {magicHost.Exists}.");
        }
      );
      
      return result;
    }

    /// <summary>
    /// Folder segment that both the regex and the rewritten paths are built around.
    /// </summary>
    private const string NetCoreFolder = "NetCore";
    /// <summary>
    /// Matches a quoted string starting with `NetCore/` on a single line, since `.` does not cross
    /// newlines. The quotes are part of the match, and the whole match is what gets replaced.
    /// </summary>
    private static readonly Regex DepsJsonLibRefRegex = new Regex("\"NetCore/.+\"", RegexOptions.Multiline | RegexOptions.Compiled);

    /// <summary>
    /// Patches deps.json files on disk and always returns an empty `LocalInstallPart`, so its
    /// effect lies only in the rewritten files.
    /// </summary>
    [BuildStep]
    public static LocalInstallPart HackDepsJson(ExtractPackagesToBinDir extractToBinDir, ProductBinariesDirArtifact bindir,
      Optional<ExtractPackagesToBinDirBehaviorArtifact> maybeBehavior, ILogger logger)
    {
      
      logger.Info( "Fixing paths in deps.json...");
      
      // If the behavior artifact is absent, `CanBeNull?.Behavior` is null and the comparison is
      // unequal, so the step does nothing.
      if (maybeBehavior.CanBeNull?.Behavior != HackBehavior.FixPathsInsteadOfExtraction)
      {
        logger.Verbose("Don't apply hack because call not from installer");
        return new LocalInstallPart();
      }


      var pluginsFolder = bindir.ProductBinariesDir / "plugins";
      if (!pluginsFolder.ExistsDirectory)
      {
        logger.Error($"Plugins folder {pluginsFolder.QuoteIfNeeded()} doesn't exist");
        return new LocalInstallPart();
      }

      var toolFolder = bindir.ProductBinariesDir / BackendProfilerTool.ToolFolder;
      if (!toolFolder.ExistsDirectory)
      {
        logger.Error($"Tool folder {toolFolder.QuoteIfNeeded()} doesn't exist");
        return new LocalInstallPart();
      }

      // Candidates are the `DotFiles` folder of each entry under `plugins`, plus the profiler tool
      // folder itself.
      var deps = pluginsFolder.GetDirectoryEntries()
                 .Select(x => x.GetAbsolutePath() / "DotFiles")
                 .Concat(toolFolder)
                 .ToList();
      
      foreach (var locationDir in deps)
      {
        // Plugins without a `DotFiles` folder are expected and only logged, unlike the missing
        // folders checked above.
        if (!locationDir.ExistsDirectory)
        {
          logger.Verbose($"Skip patching {locationDir} because folder doesn't exist");
          continue;
        }

        // A plugin's `DotFiles` folder sits three levels below the binaries directory
        // (`plugins/<name>/DotFiles`), so it needs three `..` to reach `lib`; the tool folder gets
        // two.
        var patchedDllFolder = locationDir.StartsWith(pluginsFolder) ? "../../../lib/ReSharperHost" : "../../lib/ReSharperHost";
        foreach (var depsFile in locationDir.GetChildFiles("*.deps.json"))
        {
          // The encoding is kept so that the file is written back with the same encoding.
          var content = depsFile.ReadAllText2();
          var text = content.Text;

          var matches = DepsJsonLibRefRegex.Matches(text);
          foreach (Match match in matches)
          {
            // E.g. the match `"NetCore/a.dll"` gives `NetCore/a.dll`, which is then looked up in
            // three places in turn.
            var matchedFileName = match.Value.Replace("\"", "");
            var maybeMagicFile = bindir.ProductBinariesDir / "lib" / "ReSharperHost" / matchedFileName;
            if (maybeMagicFile.ExistsFile)
            {
              logger.Verbose($"Found dll for deps.json in {maybeMagicFile.QuoteIfNeeded()}");
              text = text.Replace(match.Value,
                $"\"{patchedDllFolder}/{NetCoreFolder}/{maybeMagicFile.FullPath.Replace("\\", "/").Split(new string[] { "/" + NetCoreFolder + "/" }, StringSplitOptions.None)[1]}\"");
            }
            else
            {
              // Second choice: the file next to the deps.json; the reference then stays as
              // written.
              var maybeLocalFile = locationDir / matchedFileName;
              if (maybeLocalFile.ExistsFile)
              {
                logger.Verbose($"Found dll for deps.json in {maybeLocalFile.QuoteIfNeeded()}");
              }
              else
              {
                var found = false;
                // Last choice: sibling product folders, tried in this order; the first hit wins.
                // For each folder a direct path is probed before a path under `plugins`.
                foreach (var folder in new[] { "dotCommon", "dotTrace.dotMemory", "dotCover" ,"dpa"})
                {
                  // From `plugins/<name>/DotFiles`, two `..` lead back to `plugins`, so this
                  // probes `plugins/<folder>/DotFiles`, matching the `../../<folder>` prefix
                  // written below.
                  var siblingFile =
                    locationDir / ".." / ".." / folder / "DotFiles" / matchedFileName;
                  if (siblingFile.ExistsFile)
                  {
                    logger.Verbose($"Found dll for deps.json in {siblingFile.QuoteIfNeeded()}");
                    text = text.Replace(match.Value,
                      $"\"../../{folder}/DotFiles/{NetCoreFolder}/{siblingFile.FullPath.Replace("\\", "/").Split(new string[] { "/" + NetCoreFolder + "/" }, StringSplitOptions.None)[1]}\"");
                    found = true;
                    break;
                  }
                  // Same probe with an extra `plugins` segment; the written path carries that
                  // segment too.
                  siblingFile =
                    locationDir / ".." / ".." / "plugins" / folder / "DotFiles" / matchedFileName;
                  if (siblingFile.ExistsFile)
                  {
                    logger.Verbose($"Found dll for deps.json in {siblingFile.QuoteIfNeeded()}");
                    text = text.Replace(match.Value,
                      $"\"../../plugins/{folder}/DotFiles/{NetCoreFolder}/{siblingFile.FullPath.Replace("\\", "/").Split(new string[] { "/" + NetCoreFolder + "/" }, StringSplitOptions.None)[1]}\"");
                    found = true;
                    break;
                  }
                }
                // One unresolved reference ends the whole step: the current file is not written
                // and later files and folders are skipped. Files already written stay patched.
                if (!found)
                {
                  logger.Error($"Dll for .deps.json patch not found: {matchedFileName}");
                  return new LocalInstallPart();
                }
              }
            }
          }

          logger.Verbose($"Apply patch to {depsFile.FullPath}");
          // Runs for every matching file, even one with no matches, writing its text back
          // unchanged.
          depsFile.WriteAllText(text, content.Encoding);
        }
      }

      // The empty part is returned on success as well as on every early exit.
      return new LocalInstallPart();
    }
  }
}
