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

  public string Name => ToString();
  public string UniqueString => ToString();

  /// <summary>
  /// From a unique string: "net" (.NET Core) or "netfx" (.NET Framework) followed by the version.
  /// </summary>
  public static TargetFrameworkId Create(string uniqueString) =>
    uniqueString.StartsWith("netfx") ? new(false, System.Version.Parse(uniqueString.Substring(5))) : new(true, System.Version.Parse(uniqueString.Substring(3)));

  public override string ToString() => (IsNetCoreApp ? "net" : "netfx") + Version;
}
