// Stand-in for the platform's finder of installed .NET runtimes: the folders a .NET installation may be in on this machine.
using System;
using System.IO;
using System.Linq;
using JetBrains.Util;

namespace JetBrains.Application
{
  public class DotNetCoreInstallationsDetector
  {
    public static DotNetCoreInstallationsDetector CreateDefaultInstance() => new();

    /// <summary>DOTNET_ROOT, the running runtime's installation, then the usual install folders; only those that exist, each once.</summary>
    public VirtualFileSystemPath[] GetPossibleInstallationFolders(InteractionContext context)
    {
      var running = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(typeof(object).Assembly.Location)));
      var home = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile);
      var programFiles = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles);
      return new[]
        {
          System.Environment.GetEnvironmentVariable("DOTNET_ROOT"), running, "/usr/share/dotnet", "/usr/lib/dotnet", "/usr/local/share/dotnet",
          home.Length == 0 ? null : Path.Combine(home, ".dotnet"), programFiles.Length == 0 ? null : Path.Combine(programFiles, "dotnet")
        }
        .Where(folder => !string.IsNullOrEmpty(folder) && Directory.Exists(folder))
        .Distinct(StringComparer.Ordinal)
        .Select(folder => FileSystemPath.Parse(folder).ToVirtualFileSystemPath())
        .ToArray();
    }
  }
}
