// Stands in for the IDE backend build script's layout of the IDE's install folder.
using JetBrains.Util;

namespace JetBrains.Rider.Backend.BuildScript;

public static class RiderLocations
{
  public static readonly RelativePath DotFilesFolder = (RelativePath)"lib" / "ReSharperHost";

  public static readonly RelativePath PluginsFolder = "plugins";

  public static readonly RelativePath PluginsCommonDotFilesFolder = PluginsFolder / "common" / "DotFiles";

  public static readonly RelativePath WindowsLauncher64 = (RelativePath)"bin" / "rider64.exe";
}
