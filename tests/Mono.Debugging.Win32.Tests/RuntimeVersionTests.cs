/*
 * Checks three ways the debuggee's .NET runtime version is found. UsingSosVersionProvider reads it
 * for a live process. A CoreCLR session takes it from its loaded core library's assembly version.
 * It is unknown when the session has no process. StoppedSession supplies only a process id and a
 * SosHost built on itself, and LoadedCoreLibrary supplies a MetadataLoader into which a test loads
 * the running core library.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using JetBrains.Lifetimes;
using JetBrains.Util.DataStructures;
using JetBrains.Util.Logging;
using Debugger.Common.MetadataAndPdb;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Debugee;
using Mono.Debugging.Tools;
using Mono.Debugging.Win32;
using Mono.Debugging.Win32.Debugee;
using Mono.Debugging.Win32.RazorPathResolution;

namespace Mono.Debugging.Win32.Tests
{
  public class RuntimeVersionTests
  {
    /// <summary>A stopped CoreCLR session attached to a process: what the engine's session gives once the debuggee is up.</summary>
    private class StoppedSession : CorDebuggerSession
    {
      public StoppedSession(long? processId) : base(Lifetime.Eternal, JetBrains.Util.Logging.Logger.GetLogger<StoppedSession>(), new Mono.Debugging.Client.DebuggerOptions.DebuggerSessionOptions(), null, null, new RazorFilePathResolverManager(), null)
      {
        // Null means no attached process, which WithoutAProcessTheVersionIsUnknown relies on.
        ProcessId = processId;
        // Set after ProcessId, and given this session, so the host sees the id just stored.
        SosHost = new SosHost(this);
      }

      public override bool IsNetCore => true;
    }

    [Fact]
    public void SosReadsTheDebuggeeRuntimeVersionFromItsInstallFolder()
    {
      // F# interactive from the SDK waits on its input: a live .NET process on this machine's runtime.
      var sdkRoot = Path.GetFullPath(Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), "../../.."));
      var dotnet = Path.Combine(sdkRoot, OperatingSystem.IsWindows() ? "dotnet.exe" : "dotnet");
      // Standard input is redirected and left open, so fsi keeps waiting on it and stays alive
      // until the Kill in finally.
      using var debuggee = Process.Start(new ProcessStartInfo(dotnet, "fsi --quiet") { RedirectStandardInput = true, RedirectStandardOutput = true });
      try
      {
        WaitForRuntime(debuggee);
        var provider = new UsingSosVersionProvider(new StoppedSession(debuggee.Id));

        // The runtime directory is a folder named by the runtime's version, which GetFileName
        // returns once the trailing separator is trimmed; the debuggee runs the same runtime as
        // this test.
        var expected = Version.Parse(Path.GetFileName(RuntimeEnvironment.GetRuntimeDirectory().TrimEnd('/', '\\')));
        Assert.Equal(expected, provider.GetVersion());
        // The debuggee is at least its own major version, so the answer is Yes; it is not at most
        // one major below, so the answer is No.
        Assert.Equal(TriState.Yes, provider.IsVersionAtLeast(expected.Major));
        Assert.Equal(TriState.No, provider.IsVersionUpTo(expected.Major - 1));
      }
      finally
      {
        // Runs even when an assert fails, so no fsi process outlives the test.
        debuggee.Kill();
      }
    }

    /// <summary>The metadata the session has read of the debuggee's modules: here, of its core library.</summary>
    private class LoadedCoreLibrary : IMetadataStorage<ICorDebugModule>
    {
      public MetadataLoader MetadataLoader { get; } = new(Array.Empty<JetBrains.Util.VirtualFileSystemPath>());
      /// <summary>
      /// No module's metadata is given; only the loader matters for this version lookup.
      /// </summary>
      public DebuggerModuleMetadata GetModuleMetadata(ICorDebugModule module) => null;
      public void ClearMetadataForModule(ICorDebugModule module) { }
    }

    [Fact]
    public void ACoreClrSessionTellsItsRuntimeVersionFromTheCoreLibrarysAssemblyName()
    {
      var storage = new LoadedCoreLibrary();
      // Loads the test host's own core library, so the version the session reports must equal that
      // assembly's version.
      storage.MetadataLoader.TryLoadFrom(JetBrains.Util.VirtualFileSystemPath.Parse(typeof(object).Assembly.Location, JetBrains.Util.InteractionContext.SolutionContext));
      var session = new GenericCoreClrDebuggerSession(Lifetime.Eternal, JetBrains.Util.Logging.Logger.GetLogger<RuntimeVersionTests>(),
        new Mono.Debugging.Client.DebuggerOptions.DebuggerSessionOptions(), null, null, null, new RazorFilePathResolverManager(), null) { MetadataStorage = storage };

      var runtime = Assert.IsAssignableFrom<IDotNetCoreDebugeeRuntime>(session.DebugeeRuntime);
      Assert.True(session.DebugeeRuntime.IsDotNetCore());
      Assert.Equal(typeof(object).Assembly.GetName().Version, runtime.GetVersion());
      // This process's runtime major version: the session must say Yes to at least this major, and
      // No to at least one above or at most one below.
      var major = Environment.Version.Major;
      Assert.Equal(TriState.Yes, session.DebugeeRuntime.IsDotNetCoreAtLeast(major));
      Assert.Equal(TriState.No, session.DebugeeRuntime.IsDotNetCoreAtLeast(major + 1));
      Assert.Equal(TriState.No, session.DebugeeRuntime.IsDotNetCoreUpTo(major - 1));
    }

    [Fact]
    public void WithoutAProcessTheVersionIsUnknown()
    {
      var provider = new UsingSosVersionProvider(new StoppedSession(null));

      // With a null ProcessId the provider gives null, and both comparisons give Unknown rather
      // than No.
      Assert.Null(provider.GetVersion());
      Assert.Equal(TriState.Unknown, provider.IsVersionAtLeast(5));
      Assert.Equal(TriState.Unknown, provider.IsVersionUpTo(5));
    }

    private static void WaitForRuntime(Process process)
    {
      // On Linux this file lists the files mapped into the process, so System.Private.CoreLib
      // appearing in it means the runtime is loaded.
      var maps = $"/proc/{process.Id}/maps";
      // At most 200 checks 50 ms apart, about ten seconds in all.
      for (var i = 0; i < 200; i++)
      {
        // Where the maps file does not exist, as on Windows, the loop ends at once and only the
        // fixed pause below is left.
        if (!File.Exists(maps) || File.ReadAllText(maps).Contains("System.Private.CoreLib"))
          break;
        Thread.Sleep(50);
      }
      // A further half second after the core library is mapped, giving the runtime time to finish
      // starting.
      Thread.Sleep(500);
    }
  }
}
