// Stands in for the host build script's names of the products' native launchers.
using JetBrains.Util;

namespace JetBrains.Application.BuildScript.Install.Launcher;

public static class LauncherSubsystemEx
{
  /// <summary>The launcher's file name without the executable suffix, e.g. dotMemory.x64 or dotMemory.arm64.Console.</summary>
  public static string MakeProductDotMemoryLauncher(JetRuntimeId runtimeId, LauncherSubsystem subsystem) =>
    "dotMemory." + runtimeId.Architecture.ToString().ToLowerInvariant() + (subsystem == LauncherSubsystem.None ? "" : "." + subsystem);
}
