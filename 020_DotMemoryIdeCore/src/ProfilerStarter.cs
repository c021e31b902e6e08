/*
 * Starts the installed profiler application, either to profile with a given configuration or to
 * open a workspace. Both public actions go through RunDotMemoryWithArgs, which finds the launcher
 * in the installed host folder, gets the action's own argument, appends the inherited command-line
 * arguments and starts the process. Profiling first saves the configuration as XML into a new
 * temporary file.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;
using JetBrains.Annotations;
using JetBrains.Application.BuildScript.Install.Launcher;
using JetBrains.Application.Install.Installable;
using JetBrains.Profiler.Configuration;
using JetBrains.Util;

namespace DotMemory.Ide.Core
{
  public static class ProfilerStarter
  {
    private static void RunDotMemoryWithArgs([NotNull] InstalledProductsDiscoveryComponent installedProductsDiscoveryComponent,
      [NotNull] ICommandLineParametersInheritor commandLineParametersInheritor,
      Func<string> getCmdArgs)
    {
      if (installedProductsDiscoveryComponent == null)
        throw new ArgumentNullException("installedProductsDiscoveryComponent");
      
      if (commandLineParametersInheritor == null)
        throw new ArgumentNullException("commandLineParametersInheritor");
      
      var dotMemoryExePath = GetDotMemoryExecutablePath(installedProductsDiscoveryComponent);
      // When no host folder is found, the call returns without an error. Unlike IsInstalled, this
      // check does not test whether the file exists.
      if (dotMemoryExePath == null)
        return;
      // getCmdArgs runs only after the launcher is found, so no temporary configuration file is
      // created when it is missing. Its result and the inherited arguments are joined by one
      // space.
      var cmdArgs = getCmdArgs() + " " + CommandLineUtil.ToString(commandLineParametersInheritor.GetParamsForInheritance());
      Process.Start(dotMemoryExePath.FullPath, cmdArgs);
    }

    public static bool IsSupportedOnCurrentOs()
    {
      return PlatformUtil.IsRunningUnderWindows;
    }

    public static bool IsInstalled([NotNull] InstalledProductsDiscoveryComponent installedProductsDiscoveryComponent)
    {
      var dotMemoryFile = GetDotMemoryExecutablePath(installedProductsDiscoveryComponent);
      // Both a found host folder and the file's presence on disk are required.
      return dotMemoryFile != null && dotMemoryFile.ExistsFile;
    }

    public static void Profile([NotNull] ProfileConfiguration configuration,
      [NotNull] InstalledProductsDiscoveryComponent installedProductsDiscoveryComponent,
      [NotNull] ICommandLineParametersInheritor commandLineParametersInheritor)
    {
      if (configuration == null)
        throw new ArgumentNullException("configuration");

      RunDotMemoryWithArgs(installedProductsDiscoveryComponent, commandLineParametersInheritor,
        () =>
        {
          var configFile = CreateProfileConfigurationFile(configuration);
          // The quotes keep a path that contains spaces as a single argument.
          var cmdArgs = "/p:\"" + configFile.FullPath + "\"";
          return cmdArgs;
        });
    }

    public static void OpenWorkspace([NotNull] string workspacePath,
      [NotNull] InstalledProductsDiscoveryComponent installedProductsDiscoveryComponent,
      [NotNull] ICommandLineParametersInheritor commandLineParametersInheritor)
    {
      // Paths that hold only whitespace are rejected in the same way as null.
      if (string.IsNullOrWhiteSpace(workspacePath))
        throw new ArgumentNullException("workspacePath");

      RunDotMemoryWithArgs(installedProductsDiscoveryComponent, commandLineParametersInheritor,
        () => { return string.Format("/open-workspace:\"{0}\"", workspacePath.Replace("\"", string.Empty)); });
    }
    
    [CanBeNull]
    private static FileSystemPath GetDotMemoryExecutablePath(InstalledProductsDiscoveryComponent installedProductsDiscoveryComponent)
    {
      // A null host folder gives a null result. The launcher name is built from the current OS
      // runtime id, with the platform's executable naming applied.
      var dotMemoryHostDirectory = installedProductsDiscoveryComponent.GetInstalledHostFolder(KnownProducts.DotMemory);
      var runtimeId = JetRuntimeId.OSRuntimeId;
      var fileName = runtimeId.Platform.MakeExecutableName(
        LauncherSubsystemEx.MakeProductDotMemoryLauncher(runtimeId, LauncherSubsystem.None));
      return dotMemoryHostDirectory == null ? null : dotMemoryHostDirectory.Combine(fileName);
    }

    private static bool IsArmArchitecture()
    {
      return RuntimeInformation.OSArchitecture == Architecture.Arm ||
             RuntimeInformation.OSArchitecture == Architecture.Arm64;
    }

    private static FileSystemPath CreateProfileConfigurationFile(ProfileConfiguration configuration)
    {
      // The temporary file is not deleted here, because its path is passed to the launched
      // process.
      var configurationFile = FileSystemDefinition.CreateTemporaryFile(null, ".bin", "", null);
      WriteProfileConfigurationToFile(configuration, configurationFile);
      return configurationFile;
    }

    private static void WriteProfileConfigurationToFile(ProfileConfiguration configuration, FileSystemPath filePath)
    {
      var document = new XmlDocument();
      // The configuration writes its settings into this root element, and the document then
      // overwrites the temporary file.
      var element = document.CreateElement("Configuration");
      document.AppendChild(element);
      configuration.WriteToXml(element);
      document.Save(filePath.FullPath);
    }
  }
}
