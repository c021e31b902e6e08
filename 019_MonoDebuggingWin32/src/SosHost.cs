/*
 * Creates a ClrMD DataTarget and ClrRuntime for the session on the first call to any getter and
 * reuses them afterwards. A dump session loads its dump file; a live session attaches to the
 * stopped process by id. Initialization errors are logged and cached as null, so later calls
 * return null without retrying.
 */
using System;
using System.Linq;
using JetBrains.Debugger.CorApi.Pinvoke;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.StartInfos;
using Microsoft.Diagnostics.Runtime;
using JetBrains.Annotations;

namespace Mono.Debugging.Win32 {
  /// <summary>
  /// Responsible for SOS initialization (getting file locator, SOS library location, etc.)
  /// </summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class SosHost {
    [NotNull] private readonly CorDebuggerSession myCorDebuggerSession;

    /// <summary>
    /// Lazy in its default mode runs Initialize at most once, even with concurrent callers, and
    /// caches a null result too.
    /// </summary>
    private readonly Lazy<(DataTarget DataTarget, ClrRuntime ClrRuntime)?> myLazySos;
    
    public SosHost([NotNull] CorDebuggerSession corDebuggerSession) {
      myCorDebuggerSession = corDebuggerSession;
      myLazySos = new Lazy<(DataTarget DataTarget, ClrRuntime ClrRuntime)?>(Initialize);
    }

    /// <remarks>
    ///  Side effect: will create the SOS
    /// </remarks>
    [CanBeNull]
    public DataTarget GetDataTarget() {
      return myLazySos.Value?.DataTarget;
    }
    
    [CanBeNull]
    public ClrRuntime GetRuntime() {
      return myLazySos.Value?.ClrRuntime;
    }

    
    public (DataTarget, ClrRuntime)? GetSosData() {
      return myLazySos.Value;
    }

    private (DataTarget DataTarget, ClrRuntime ClrRuntime)? Initialize() {
      try {
        return CreateInitializer().Initialize();
      }
      catch (Exception e) {
        Logger.LogException("SOS initialization failed", e);
      }

      return null;
    }

    [NotNull]
    private SosInitializer CreateInitializer() {
      // The initializer kind is fixed at first access; later changes to IsDumpDebug have no
      // effect.
      if (myCorDebuggerSession.IsDumpDebug)
        return new DumpInitializer(myCorDebuggerSession);
      else
        return new ProcessInitializer(myCorDebuggerSession);
    }

    private abstract class SosInitializer {
      private readonly ILogger myLogger = Logger.GetLogger<SosInitializer>();

      [NotNull]
      protected abstract DataTarget Start();

      public (DataTarget DataTarget, ClrRuntime ClrClrRuntime) Initialize() {
        var dataTarget = Start();
        // No CLR throws, and Initialize turns that into a cached null. Several CLRs only log a
        // warning.
        int runtimeCount = dataTarget.ClrVersions.Length;

        switch (runtimeCount) {
          case 0: {
            throw new InvalidOperationException("Data target contains no CLR data");
          }
          case 1: {
            break;
          }
          default: {
            myLogger.Warn("Data target contains multiple runtimes");
            break;
          }
        }

        return (dataTarget, GetRuntime(dataTarget));
      }

      [NotNull]
      private static ClrRuntime GetRuntime(DataTarget dataTarget) {
        // When several runtimes are present, the first in ClrVersions order is the one used.
        var version = dataTarget.ClrVersions.First();
        return version.CreateRuntime();
      }
    }

    private class ProcessInitializer : SosInitializer {
      private CorDebuggerSession myCorDebuggerSession;

      public ProcessInitializer(CorDebuggerSession corDebuggerSession) {
        this.myCorDebuggerSession = corDebuggerSession;
      }

      protected override DataTarget Start() {
        // Attaching ClrMD needs the debuggee stopped, so a running session is rejected.
        if (myCorDebuggerSession.IsRunning)
          throw new InvalidOperationException("Can't inspect a running process");

        int? processId = GetProcessId();

        if (!processId.HasValue)
          throw new InvalidOperationException("Coulnd not get process id");

        return DataTarget.AttachToProcess(processId.Value, false);
      }

      private int? GetProcessId() {
        return (int?) myCorDebuggerSession.GetProcessInfo().Id;
      }
    }

    private class DumpInitializer : SosInitializer {
      private CorDebuggerSession myCorDebuggerSession;

      public DumpInitializer([NotNull] CorDebuggerSession corDebuggerSession) {
        myCorDebuggerSession = corDebuggerSession;
      }

      protected override DataTarget Start() {
        // DumpLocation is read at this moment, so it must already be set when SOS data is first
        // requested.
        return DataTarget.LoadDump(myCorDebuggerSession.DumpLocation);
      }
    }
  }
}
