// Stands in for the platform's discovery of installed Visual Studio instances: their folders under Program Files on Windows, none elsewhere.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace JetBrains.Util.DevEnv;

public static class DevenvHostDiscovery
{
  public static IEnumerable<FileSystemPath> EnumInstalledVs()
  {
    if (!PlatformUtil.IsRunningUnderWindows) return Enumerable.Empty<FileSystemPath>();
    var root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Microsoft Visual Studio");
    return Directory.Exists(root)
      ? Directory.GetDirectories(root).SelectMany(Directory.GetDirectories).Where(d => File.Exists(Path.Combine(d, "Common7", "IDE", "devenv.exe"))).Select(FileSystemPath.Parse)
      : Enumerable.Empty<FileSystemPath>();
  }
}
