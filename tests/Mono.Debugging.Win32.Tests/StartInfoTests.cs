using System.IO;
using Mono.Debugging.Client;

namespace Mono.Debugging.Win32.Tests
{
  public class StartInfoTests
  {
    [Fact]
    public void TheDebuggeeStartsInItsGivenFolderElseBesideItsProgramElseInTemp()
    {
      var folder = Path.GetTempPath();
      Assert.Equal(Path.GetFullPath(folder), Path.GetFullPath(DebuggerStartInfoUtil.PrepareWorkingDirectory(
        new DebuggerStartInfo { Command = "/usr/bin/dotnet", WorkingDirectory = folder }).FullPath));
      Assert.Equal("/usr/bin", DebuggerStartInfoUtil.PrepareWorkingDirectory(new DebuggerStartInfo { Command = "/usr/bin/dotnet" }).FullPath);
      Assert.Equal(Path.GetFullPath(folder), Path.GetFullPath(DebuggerStartInfoUtil.PrepareWorkingDirectory(new DebuggerStartInfo { Command = "" }).FullPath));
    }

    [Fact]
    public void ARelativeFolderIsRefused()
    {
      Assert.ThrowsAny<System.Exception>(() => DebuggerStartInfoUtil.PrepareWorkingDirectory(new DebuggerStartInfo { WorkingDirectory = "relative/dir" }));
    }
  }
}
