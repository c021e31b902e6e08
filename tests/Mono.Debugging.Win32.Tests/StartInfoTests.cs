/*
 * Tests how a desktop CLR session prepares and starts a debuggee. The cases cover which working
 * directory is chosen, the refusal of relative paths, reading the runtime version from a program's
 * metadata, and choosing an installed runtime under the folder that WINDIR points to. They also
 * check that attaching without a runtime and opening a bad dump both fail as startup errors.
 */
using System;
using System.IO;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.StartInfos;
using Mono.Debugging.Win32.RazorPathResolution;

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
      // With no working directory, the program's own folder is used: "/usr/bin/dotnet" gives
      // "/usr/bin".
      Assert.Equal("/usr/bin", DebuggerStartInfoUtil.PrepareWorkingDirectory(new DebuggerStartInfo { Command = "/usr/bin/dotnet" }).FullPath);
      // An empty command has no folder, so the temp path is used.
      Assert.Equal(Path.GetFullPath(folder), Path.GetFullPath(DebuggerStartInfoUtil.PrepareWorkingDirectory(new DebuggerStartInfo { Command = "" }).FullPath));
    }

    [Fact]
    public void ARelativeFolderIsRefused()
    {
      Assert.ThrowsAny<System.Exception>(() => DebuggerStartInfoUtil.PrepareWorkingDirectory(new DebuggerStartInfo { WorkingDirectory = "relative/dir" }));
    }

    /// <summary>
    /// Services that these tests never reach are passed as null; SosHost is set afterwards because
    /// it needs the finished session.
    /// </summary>
    private static DesktopClrDebuggerSession DesktopSession()
    {
      var session = new DesktopClrDebuggerSession(Lifetime.Eternal, Logger.GetLogger<StartInfoTests>(), new DebuggerSessionOptions(), null, null, null, new RazorFilePathResolverManager(), null);
      session.SosHost = new SosHost(session);
      return session;
    }

    [Fact]
    public void ARunOfAProgramAtARelativePathIsRefusedNamingThePath()
    {
      var e = Assert.Throws<DebuggerException>(() => DesktopSession().Run(new DebuggerStartInfo { Command = "relative/app.exe" }));
      Assert.Contains("relative/app.exe", e.Message);
    }

    [Fact]
    public void TheRuntimeVersionIsReadFromTheProgramsMetadata()
    {
      // This test assembly's metadata names v4.0.30319 as its runtime.
      Assert.Equal("v4.0.30319", CorDebugFactory.GetDebuggerVersionFromFile(FileSystemPath.Parse(typeof(StartInfoTests).Assembly.Location)));
    }

    [Fact]
    public void AProgramWhoseRuntimeCannotBeReadRunsOnTheHighestInstalledRuntimeElseIsRefused()
    {
      // GetTempFileName creates an empty file, which has no metadata to read a runtime version
      // from.
      var program = Path.GetTempFileName();
      var windows = Directory.CreateTempSubdirectory().FullName;
      var framework = Path.Combine(windows, "Microsoft.NET", Environment.Is64BitProcess ? "Framework64" : "Framework");
      // WINDIR is process-wide, so its old value is kept and restored in the finally block for the
      // tests that follow.
      var old = Environment.GetEnvironmentVariable("WINDIR");
      try
      {
        Environment.SetEnvironmentVariable("WINDIR", windows);
        // At this point the fake Windows folder has no runtime folders, so no version can be
        // chosen.
        var none = Assert.Throws<DebuggerException>(() => DesktopSession().Run(new DebuggerStartInfo { Command = program }));
        Assert.Contains("Could not choose the CLR version", none.Message);

        // A folder without the runtime's library holds no runtime.
        foreach (var (version, library) in new[] { ("v2.0.50727", "mscorwks.dll"), ("v4.0.30319", "clr.dll"), ("v4.5", "readme.txt") })
        {
          // Only v2.0.50727 and v4.0.30319 end up holding their runtime's library, so v4.0.30319
          // is the highest runtime found and v4.5 is ignored.
          Directory.CreateDirectory(Path.Combine(framework, version));
          File.WriteAllText(Path.Combine(framework, version, library), "");
        }
        // The chosen runtime's debugging interface comes from Windows' native hosting, which the API stand-in refuses, naming the version.
        var chosen = Assert.Throws<PlatformNotSupportedException>(() => DesktopSession().Run(new DebuggerStartInfo { Command = program }));
        Assert.Contains("v4.0.30319", chosen.Message);
      }
      finally
      {
        Environment.SetEnvironmentVariable("WINDIR", old);
      }
    }

    [Fact]
    public void AttachingToAProcessWithoutALoadedRuntimeIsAStartupFailure()
    {
      // The test process itself is the target; attaching is expected to fail with a startup error,
      // not with a general error.
      Assert.Throws<DebuggerStartupException>(() => DesktopSession().AttachToProcess(new ProcessInfo(Environment.ProcessId, "self")));
    }

    [Fact]
    public void ADumpThatCannotBeOpenedIsAStartupFailure()
    {
      // An empty temp file cannot be opened as a dump.
      Assert.Throws<DebuggerStartupException>(() => DesktopSession().OnDebugDump(new DebugDumpStartInfo(Path.GetTempFileName())));
    }
  }
}
