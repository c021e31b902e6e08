/*
 * Starts a session for a .NET Framework process in one of three ways: launching an executable,
 * attaching to a running process, or opening a dump. A launch validates the executable path and
 * picks a CLR version, from the file or else the newest installed runtime. It then creates
 * ICorDebug for that version and spawns the process under its own lifetime. That lifetime ends
 * with the session unless a detach is in progress. An attach picks one of the runtimes the target
 * has loaded. A dump builds a virtual process from SOS data.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Special;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.StartInfos;
using Mono.Debugging.Debugee;
using Mono.Debugging.Win32.ClrDebugging;
using Mono.Debugging.Win32.CorDebugThreadTools;
using Mono.Debugging.Win32.RazorPathResolution;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging.Win32 {
  /// <inheritdoc />
  [DebuggerSessionComponent(typeof(DesktopClrDebuggerType))]
  public class DesktopClrDebuggerSession : CorDebuggerSession {
    /// <inheritdoc />
    public DesktopClrDebuggerSession([NotNull] Lifetime lifetime, [NotNull] ILogger logger, DebuggerSessionOptions options,
                                     [NotNull] ITypeDebugInfoProvider typeDebugInfoProvider,
                                     [NotNull] Debugger.Common.IExpressionRangeProvider expressionRangeProvider,
                                     ISourceHashCheckerProvider hashCheckerProvider,
                                     IRazorFilePathResolverManager razorPathResolverManager,
                                     IStackWalkerFactory stackWalkerFactory)
      : base(lifetime, logger, options, expressionRangeProvider, hashCheckerProvider, razorPathResolverManager, stackWalkerFactory) { }

    public override bool IsNetCore => false;

    /// <inheritdoc />
    protected override void OnRun(DebuggerStartInfo startInfo) {
      if (startInfo == null) throw new ArgumentNullException(nameof(startInfo));

      // Every entry point into ICorDebug here first checks the calling thread's COM apartment.
      CorDebugUtil.AssertMTA();

      var environmentVariables = GetEnvVariables(startInfo);

      FileSystemPath exePath;
      // Any parse or assertion failure is rewrapped so that the user sees the bad command quoted.
      try {
        exePath = FileSystemPath.Parse(startInfo.Command);
        exePath.AssertIsAbsolute();
        exePath.AssertIsOSCompatible();
      }
      catch (Exception e) {
        throw new DebuggerException(
          $"The path to the executable which should be run for debug, {startInfo.Command.QuoteIfNeeded()}, is not a valid file system path.",
          e);
      }

      string debuggerVersion;
      try {
        // The CLR version is read from the executable first. If that throws, the last installed
        // version after sorting is used; for example, "v2.0.50727" and "v4.0.30319" give
        // "v4.0.30319".
        debuggerVersion = CorDebugFactory.GetDebuggerVersionFromFile(exePath);
      }
      catch (Exception e) {
        Logger.Warn($"Could not get Debugger Version from the executable file {exePath.QuoteIfNeeded()}. {ExceptionRenderer.RenderException(e).Message}");
        debuggerVersion = CorDebugFactory.GetInstalledRuntimeVersions().OrderBy().LastOrDefault();
      }

      // A null here means the file gave no version and no installed runtime was found.
      if (debuggerVersion == null) 
        throw new DebuggerException("Could not choose the CLR version for running the debugger.");

      var iCorDebug = CorDebugFactory.CreateFromDebuggeeVersion(debuggerVersion);
      SetICorDebug(iCorDebug);

      try {
        // We are creating new process here only in order to get way how to terminate it.
        // DebuggingLifetime can't be used, since at the moment process really started it is already terminated.
        // We are would like to terminate in on ShutdownLifetime or ShutdownRequested (in case:
        // there is no debugger process left, we need to terminate the debuggee (at least in Visual Studio - Unity case)
        var targetProcessLifetimeDef = Lifetime.Define();

        Lifetime.OnTermination(() => {
          // Avoid debuggee termination during detach, because underlying process termination kills the debugee as well
          if (IsDetachCalled) {
            Logger.Info("Avoid termination of target process lifetime due to detach being called");
            return;
          }

          targetProcessLifetimeDef.Terminate();
        });

        // Null arguments become an empty command line. The working directory follows the rules of
        // PrepareWorkingDirectory.
        var iCorDebugProcess = CorDebugProcessFactory.CorDebugCreateProcess(targetProcessLifetimeDef.Lifetime,
                                                                            Logger,
                                                                            iCorDebug,
                                                                            exePath,
                                                                            new CommandLineBuilderJet().AppendSwitch(startInfo.Arguments ?? ""),
                                                                            DebuggerStartInfoUtil.PrepareWorkingDirectory(startInfo),
                                                                            OnRun_SelectOutputRedirection(startInfo),
                                                                            environmentVariables);

        SetICorDebugProcess(iCorDebugProcess);
      }
      catch (COMException e) {
        // Any COM failure during creation becomes a startup exception. Its flag is set only for
        // the HResult noted inline as a missing mscorwks.dll.
        throw new DebuggerStartupException(e.Message, e, e.HResult == unchecked((int)0x80131BBC) /*"Could not find 'mscorwks.dll'"*/);
      }
    }

    public override void OnDebugDump(DebugDumpStartInfo startInfo) {
      try {
        // The dump path is assigned before SOS data is requested, because the dump loader reads it
        // and the SOS result is created only once.
        DumpLocation = startInfo.DumpLocation;
        var result = SosHost.GetSosData();
        if (!result.HasValue) throw new InvalidOperationException("Failed to open dump");
        var (dataTarget, runtime) = result.Value;

        var dataReader = dataTarget.DataReader;
        var locator = new DumpBinaryLocator(dataTarget.FileLocator);
        var clrInfo = runtime.ClrInfo;
        var clrDebugging = new ClrDebugging.ClrDebugging(new DesktopClrDebuggingFactory());
        // Wraps the dump's data reader in a virtual ICorDebug process whose lifetime is the
        // session's. It is then registered exactly as a live process would be.
        var processProxy = ClrDebuggingUtil.OpenVirtualProcess(clrDebugging, dataReader, clrInfo, locator, Lifetime);
        SetICorDebugProcess(processProxy);
        ICorDebugProcessUtil.InitDumpDebugSession(processProxy, this, dataReader);
      }
      catch (Exception e) {
        // Every failure in the dump path is logged and surfaced as a startup exception with the
        // flag false.
        Logger.Error(e, "Failed to process dump file");
        throw new DebuggerStartupException(e.Message, e, false);
      }
    }

    protected override void OnAttachToProcess(ProcessInfo processInfo) {
      if (!processInfo.Id.HasValue) throw new ArgumentException("Process id cannot");
      // Only ClrProcessInfo carries a requested runtime. Other process infos leave the choice to
      // the loaded-runtime fallback.
      string runtime = processInfo is ClrProcessInfo idi
                         ? idi.Runtime
                         : null;
      OnAttachToProcess(processInfo.Id.Value, runtime);
    }

    protected void OnAttachToProcess(long procId, [CanBeNull] string predefinedRuntimeVersion) {
      CorDebugUtil.AssertMTA();

      
      // Asks the OS-level debugging API which CLR versions the target has loaded. The out
      // parameter is discarded.
      var loadedRuntimes = CorDebugFactory.GetProcessLoadedRuntimeVersions((uint)procId, out _);
      if (!loadedRuntimes.Any()) // nothing loaded
        throw new DebuggerStartupException($"Process {procId} doesn't have loaded .NET runtimes", false);

      // A missing requested version, or one the process has not loaded, falls back to the last
      // entry in load order (not sorted). For example, loaded {"v2.0.50727", "v4.0.30319"} with
      // "v4.5" requested yields "v4.0.30319".
      if (predefinedRuntimeVersion == null || !loadedRuntimes.Contains(predefinedRuntimeVersion))
        predefinedRuntimeVersion = loadedRuntimes.Last();

      SetICorDebug(CorDebugFactory.CreateFromDebuggeeVersion(predefinedRuntimeVersion));
      // ICorDebug must be set for the chosen runtime before attaching, since the attach goes
      // through it.
      CorDebugAttachPid((uint)procId);
    }

    protected override DebugeeRuntime CalculateDebugeeRuntime() => new Debugee.DesktopClrDebugeeRuntime();
  }
}
