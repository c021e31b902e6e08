/*
 * Two build steps produce native launcher executables for the backend and embed them in its
 * subplatform package. One builds CoreCLR launchers for six Linux, macOS and Windows runtime ids,
 * pointing them at the backend executable. The other builds a Windows Arm64 launcher whose command
 * line runs the backend's Main method on the .NET Framework 4.0 CLR. Both look up the subplatform
 * owning this class and return an empty list unless that subplatform is built from sources. Each
 * assembles StuffingParams through With calls and hands them to EmbedInSubplatformAsync.
 */
namespace JetBrains.DPA.Protocol.Backend.BuildScript
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Threading.Tasks;
  using BeatyBit.Armature;
  using JetBrains.Annotations;
  using JetBrains.Application.BuildScript;
  using JetBrains.Application.BuildScript.Application;
  using JetBrains.Application.BuildScript.BindingRedirects;
  using JetBrains.Application.BuildScript.Compile;
  using JetBrains.Application.BuildScript.Install.Launcher;
  using JetBrains.Application.BuildScript.Solution;
  using JetBrains.Build;
  using JetBrains.Lifetimes;
  using JetBrains.Util;

  public class DpaBackendExecutableBuilder
  {
    [BuildStep]
    public static async Task<IReadOnlyCollection<SubplatformFileForPackagingFast>> CreateNetCoreLaunchers(
      Lifetime lifetime, AllAssembliesOnEverything allAssembliesOnEverything, LauncherInstallHelper launcherGen, ILogger logger)
    {
      // The as cast turns a subplatform that is not from sources into null, which skips launcher
      // generation.
      var subplatform = allAssembliesOnEverything.FindSubplatformByClass<DpaBackendExecutableBuilder>() as SubplatformOnSources;
      if (subplatform != null)
      {
        // The assembly path climbs one directory with ../, and every configuration uses the early
        // pre-JVM subsystem position.
        var options = new LauncherInstallHelper.StuffingParams()
          .WithCoreClrExecuteAssembly((RelativePath)"../JetBrains.DPA.Protocol.Backend.exe")
          .WithSubplatform(subplatform.Name)
          .WithConfigurations(
            LauncherConfig.CreateNative(JetRuntimeId.LinuxGlibcArm64, LauncherSubsystem.Position1EarlyPreJvm),
            LauncherConfig.CreateNative(JetRuntimeId.LinuxGlibcX64, LauncherSubsystem.Position1EarlyPreJvm),
            LauncherConfig.CreateNative(JetRuntimeId.MacOsArm64, LauncherSubsystem.Position1EarlyPreJvm),
            LauncherConfig.CreateNative(JetRuntimeId.MacOsX64, LauncherSubsystem.Position1EarlyPreJvm),
            LauncherConfig.CreateNative(JetRuntimeId.WindowsArm64, LauncherSubsystem.Position1EarlyPreJvm),
            LauncherConfig.CreateNative(JetRuntimeId.WindowsX64, LauncherSubsystem.Position1EarlyPreJvm))
          .WithAppIcon(CoreImages.GenericProductIcon)
          .WithProduct(new ProductNameAndVersionArtifact("JetBrains", "JetBrains, Inc",
            DpaBackendConstants.DpaBackendHost, GlobalDefines.SemanticVersion));
        // The naming scheme reads back LauncherConfigurations, so it must be set after
        // WithConfigurations; each of the six configurations maps to an empty string.
        options = options.WithNamingScheme(new LauncherNamingScheme(
            options.LauncherConfigurations.ToDictionary(x => x, _ => string.Empty)));
        // The awaited result is the set of generated launcher files, each packaged into this
        // subplatform.
        return await launcherGen.EmbedInSubplatformAsync(lifetime, options, logger);
      }

      // A non-source subplatform gets an empty list rather than null, so callers always receive a
      // collection.
      return Enumerable.Empty<SubplatformFileForPackagingFast>().ToList();
    }

    [BuildStep]
    public static async Task<IReadOnlyCollection<SubplatformFileForPackagingFast>> CreateNetFrameworkLaunchers(
      Lifetime lifetime, AllAssembliesOnEverything allAssembliesOnEverything, LauncherInstallHelper launcherGen, ILogger logger)
    {
      var subplatform = allAssembliesOnEverything.FindSubplatformByClass<DpaBackendExecutableBuilder>() as SubplatformOnSources;
      if (subplatform != null)
      {
        var commandLine = new LauncherCommandLineBuilder();
        commandLine.AddArgsForRunningManagedMethodByAssemblyName(
          DpaBackendConstants.DpaBackendHost,
          DpaBackendConstants.DpaBackendEntryPointNamespace,
          DpaBackendConstants.DpaBackendEntryPointMethodName);
        commandLine.AddArg(LauncherCommandLine.Name.Clr2ANYCPUClientSwitch, new Version(4, 0, 0, 0).ToString());
        commandLine.AddArg(LauncherCommandLine.Name.AssertRunningAtAbsolutePath);
        commandLine.AddArg(LauncherCommandLine.Name.CleanAppDomains);
        // The binding redirects for the launcher app domain are generated at build time and passed
        // as this argument's value.
        commandLine.AddArg(LauncherCommandLine.Name.PreloadPerformanceIndependentDll,
          BindingRedirects.GenerateLauncherAppDomainBindingRedirects());
        var options = new LauncherInstallHelper.StuffingParams();
        var subplatformName = subplatform.Name;
        options = options.WithSubplatform(subplatformName);
        // Only a Windows Arm64 launcher is produced here, and it uses the standard subsystem
        // instead of the early pre-JVM position.
        options = options.WithConfigurations(
          LauncherConfig.CreateNative(JetRuntimeId.WindowsArm64, LauncherSubsystem.Standard)
        );
        options = options.WithAppIcon(CoreImages.GenericProductIcon);
        // Unlike the CoreCLR step, this launcher gets an explicit command line and no executed
        // assembly path.
        options = options.WithCommandLine(commandLine);
        options = options.WithProduct(new ProductNameAndVersionArtifact("JetBrains", "JetBrains, Inc",
          DpaBackendConstants.DpaBackendHost, GlobalDefines.SemanticVersion));

        return await launcherGen.EmbedInSubplatformAsync(lifetime, options, logger);
      }

      return Enumerable.Empty<SubplatformFileForPackagingFast>().ToList();
    }
  }
}
