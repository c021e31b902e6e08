// Stands in for the platform's target framework id: a framework kind and its version.
using System;

namespace JetBrains.Util.Dotnet.TargetFrameworkIds;

public sealed class TargetFrameworkId
{
  public TargetFrameworkId(bool isNetCoreApp, Version version)
  {
    IsNetCoreApp = isNetCoreApp;
    Version = version;
  }

  public bool IsNetCoreApp { get; }

  public bool IsNetFramework => !IsNetCoreApp;

  public Version Version { get; }

  public override string ToString() => (IsNetCoreApp ? "net" : "netfx") + Version;
}
