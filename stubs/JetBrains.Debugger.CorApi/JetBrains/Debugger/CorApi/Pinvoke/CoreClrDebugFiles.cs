// Stand-in for the CLR debugging API binding's locator of the CoreCLR debugging shim (dbgshim) next to a dotnet install.
using System;
using System.IO;
using JetBrains.Util;

namespace JetBrains.Debugger.CorApi.Pinvoke
{
  public class CoreClrDebugFiles
  {
    public CoreClrDebugFiles(FileSystemPath dbgShimLibrary)
    {
      DbgShimLibrary = dbgShimLibrary;
    }

    public FileSystemPath DbgShimLibrary { get; }

    /// <summary>The shim beside the dotnet executable found on PATH (or DOTNET_ROOT).</summary>
    public static CoreClrDebugFiles FromLocalInstallation()
    {
      var root = Environment.GetEnvironmentVariable("DOTNET_ROOT");
      if (string.IsNullOrEmpty(root))
      {
        foreach (var dir in (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator))
          if (dir.Length > 0 && (File.Exists(Path.Combine(dir, "dotnet")) || File.Exists(Path.Combine(dir, "dotnet.exe"))))
          {
            root = dir;
            break;
          }
      }
      if (string.IsNullOrEmpty(root))
        throw new InvalidOperationException("No dotnet installation found");
      var name = System.OperatingSystem.IsWindows() ? "dbgshim.dll" : System.OperatingSystem.IsMacOS() ? "libdbgshim.dylib" : "libdbgshim.so";
      return new CoreClrDebugFiles(FileSystemPath.Parse(Path.Combine(root, name)));
    }
  }
}
