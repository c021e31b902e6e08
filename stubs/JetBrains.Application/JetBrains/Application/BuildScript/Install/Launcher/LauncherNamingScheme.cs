// Stands in for the host build script's naming of native launchers: the suffix each launcher configuration's file name takes.
using System.Collections.Generic;

namespace JetBrains.Application.BuildScript.Install.Launcher;

public sealed class LauncherNamingScheme
{
  public LauncherNamingScheme(IReadOnlyDictionary<LauncherConfig, string> suffixes) => Suffixes = suffixes;

  public IReadOnlyDictionary<LauncherConfig, string> Suffixes { get; }
}
