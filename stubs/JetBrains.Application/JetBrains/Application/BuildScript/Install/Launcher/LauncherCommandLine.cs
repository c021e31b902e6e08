// Stands in for the host build script's native launcher command line: the names of the settings a launcher takes.
namespace JetBrains.Application.BuildScript.Install.Launcher;

public static class LauncherCommandLine
{
  public enum Name
  {
    PROJECT_PLATFORM_VERSION,
    PROJECT_DOTNET_CORE_CONSOLE,
    PROJECT_USES_STDOUT,
    PROJECT_APPDOMAIN_BINDING_REDIRECTS,
    Clr2ANYCPUClientSwitch,
    AssertRunningAtAbsolutePath,
    CleanAppDomains,
    PreloadPerformanceIndependentDll,
  }
}
