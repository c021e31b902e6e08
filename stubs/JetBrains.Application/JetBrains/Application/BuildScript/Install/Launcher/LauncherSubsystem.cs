// Stands in for the host build script's kinds of native launcher (console or windowed).
namespace JetBrains.Application.BuildScript.Install.Launcher;

public enum LauncherSubsystem
{
  None,
  Console,
  Windows,
  Standard,
  Position1EarlyPreJvm,
}
