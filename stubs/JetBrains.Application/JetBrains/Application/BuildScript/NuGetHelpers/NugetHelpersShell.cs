// Stands in for the host build script's extraction of packages' files (for one runtime, or for the bin folder); the packages here carry their files as they are.
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Application.BuildScript.Install;
using JetBrains.Application.BuildScript.PreCompile.ManagedProjectsStuffing.DevKit;
using JetBrains.Application.Threading.Tasks;
using JetBrains.Build.Running;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Storage;
using JetBrains.Util.Storage.Packages;

namespace JetBrains.Application.BuildScript.NuGetHelpers;

public static class NugetHelpersShell
{
  public static async Task<ImmutableArray<ImmutableFileItem>> ExtractFilesWithSymbolsAndNativesAsync(Lifetime lifetime,
    IReadOnlyCollection<IJetNugetPackage> packages, InputPackage[] inputPackages, (JetClrImplementation, JetRuntimeId) runtime,
    IsModeAssert isModeAssert, IAddFilesToDeploymentPackagings[] emitters, IBuildTaskHost tasker, ILogger logger)
  {
    await tasker.Yield(lifetime);
    logger.Verbose($"Extracting {packages.QuoteSetIfNeeded()} for {runtime.Item1} on {runtime.Item2}.");
    return packages.SelectMany(p => p.Files).ToImmutableArray();
  }

  /// <summary>The files of the packages that go into the bin folder: those under lib/&lt;framework&gt;/, with that prefix cut.</summary>
  public static async Task<IReadOnlyList<FileFromNugetPackage<InputPackage>>> ExtractBinDirFilesFromPackagesCoreAsync(OuterLifetime lifetime,
    IReadOnlyCollection<InputPackage> packages, ITaskHost tasker)
  {
    await Task.Yield();
    return packages.SelectMany(package => package.Package.Files
        .Select(file => (file, parts: file.RelativePath.Path.Split('/')))
        .Where(f => f.parts.Length > 2 && f.parts[0] == "lib")
        .Select(f => new FileFromNugetPackage<InputPackage>(package, string.Join("/", f.parts.Skip(2)), f.file)))
      .ToList();
  }
}
