// Stands in for the host build script's native launcher generator; no native launchers are built here, so it yields no files.
using System.Collections.Generic;
using System.Threading.Tasks;
using JetBrains.Application.BuildScript.Application;
using JetBrains.Application.BuildScript.Compile;
using JetBrains.Application.BuildScript.Solution;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace JetBrains.Application.BuildScript.Install.Launcher;

public class LauncherInstallHelper
{
  /// <summary>
  /// Ignores the lifetime and every setting but Product and CommandLine, which it only logs, and
  /// returns an empty list, while the host's generator builds native launcher files from these
  /// settings for the subplatform.
  /// </summary>
  public Task<IReadOnlyCollection<SubplatformFileForPackagingFast>> EmbedInSubplatformAsync(Lifetime lifetime, StuffingParams parameters, ILogger logger)
  {
    logger.Info($"No native launcher for {parameters.Product?.ProductName}: {string.Join(" ", parameters.CommandLine?.Args ?? new List<string>())}");
    return Task.FromResult<IReadOnlyCollection<SubplatformFileForPackagingFast>>(new List<SubplatformFileForPackagingFast>());
  }

  public sealed class StuffingParams
  {
    public SubplatformName Subplatform { get; private set; }

    public bool WindowsNativeConsole { get; private set; }

    public string AppIcon { get; private set; }

    public LauncherCommandLineBuilder CommandLine { get; private set; }

    public ProductNameAndVersionArtifact Product { get; private set; }

    public RelativePath CoreClrExecuteAssembly { get; private set; }

    public IReadOnlyList<LauncherConfig> LauncherConfigurations { get; private set; } = new List<LauncherConfig>();

    public LauncherNamingScheme NamingScheme { get; private set; }

    public StuffingParams WithSubplatform(SubplatformName subplatform) => Set(() => Subplatform = subplatform);

    public StuffingParams WithConfigurationsWindowsNativeConsole() => Set(() => WindowsNativeConsole = true);

    public StuffingParams WithAppIcon(string icon) => Set(() => AppIcon = icon);

    public StuffingParams WithCommandLine(LauncherCommandLineBuilder commandLine) => Set(() => CommandLine = commandLine);

    public StuffingParams WithProduct(ProductNameAndVersionArtifact product) => Set(() => Product = product);

    public StuffingParams WithCoreClrExecuteAssembly(RelativePath assembly) => Set(() => CoreClrExecuteAssembly = assembly);

    public StuffingParams WithConfigurations(params LauncherConfig[] configurations) => Set(() => LauncherConfigurations = configurations);

    public StuffingParams WithNamingScheme(LauncherNamingScheme namingScheme) => Set(() => NamingScheme = namingScheme);

    private StuffingParams Set(System.Action set)
    {
      set();
      return this;
    }
  }
}
