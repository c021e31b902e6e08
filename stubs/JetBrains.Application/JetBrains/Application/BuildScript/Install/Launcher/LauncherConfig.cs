// Stands in for the host build script's configuration of one native launcher: the runtime it is built for and its kind.
using JetBrains.Util;

namespace JetBrains.Application.BuildScript.Install.Launcher;

public sealed record LauncherConfig(JetRuntimeId RuntimeId, LauncherSubsystem Subsystem)
{
  public static LauncherConfig CreateNative(JetRuntimeId runtimeId, LauncherSubsystem subsystem) => new(runtimeId, subsystem);
}
