/*
 * Build step that builds a launcher command line and passes it, with product metadata, to the
 * launcher helper. The helper embeds a launcher into a subplatform, and its resulting files are
 * returned to the build unchanged. The launcher runs Main of the type named LauncherProductName
 * plus ClrStackWorkerMain, taken from the assembly of that name, as a .NET Core console app that
 * uses stdout and gets generated binding redirects.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JetBrains.Application.BuildScript;
using JetBrains.Application.BuildScript.Application;
using JetBrains.Application.BuildScript.BindingRedirects;
using JetBrains.Application.BuildScript.Compile;
using JetBrains.Application.BuildScript.Install.Launcher;
using JetBrains.Application.BuildScript.Solution;
using JetBrains.Build;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace JetBrains.ClrStack.Worker.BuildScript;

public static class GenerateClrStackWorkerLaunchers
{
  public static readonly string LauncherProductName = @"JetBrains.ClrStack.Worker";

  [BuildStep]
  public static async Task<IReadOnlyCollection<SubplatformFileForPackagingFast>> CreateLaunchers(
    Lifetime lifetime, LauncherInstallHelper launchergen, ILogger logger)
  {
    // With LauncherProductName as given, the entry type is
    // JetBrains.ClrStack.Worker.ClrStackWorkerMain, and the platform version argument is the
    // string 4.0.0.0.
    var launcherCommandLine = new LauncherCommandLineBuilder()
      .AddArgsForRunningManagedMethodByAssemblyName(LauncherProductName, LauncherProductName + ".ClrStackWorkerMain",
        "Main")
      .AddArg(LauncherCommandLine.Name.PROJECT_PLATFORM_VERSION, new Version(4, 0, 0, 0).ToString())
      .AddArg(LauncherCommandLine.Name.PROJECT_DOTNET_CORE_CONSOLE)
      .AddArg(LauncherCommandLine.Name.PROJECT_USES_STDOUT)
      .AddArg(LauncherCommandLine.Name.PROJECT_APPDOMAIN_BINDING_REDIRECTS,
        BindingRedirects.GenerateLauncherAppDomainBindingRedirects());

    // The target subplatform is a fixed path, not the subplatform that holds this class.
    var productParams = new LauncherInstallHelper.StuffingParams()
      .WithSubplatform(new SubplatformName((RelativePath)@"Rider\Rider.Backend"))
      .WithConfigurationsWindowsNativeConsole()
      .WithAppIcon(CoreImages.GenericProductIcon)
      .WithCommandLine(launcherCommandLine)
      .WithProduct(new ProductNameAndVersionArtifact("ExampleVendor", "ExampleVendor, Inc", LauncherProductName,
        GlobalDefines.SemanticVersion));

    var artifacts = await launchergen.EmbedInSubplatformAsync(lifetime, productParams, logger);
    return artifacts;
  }
}
