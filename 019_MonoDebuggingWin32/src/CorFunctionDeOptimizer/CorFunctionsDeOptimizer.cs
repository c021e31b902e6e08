/*
 * Decides whether a function's JIT optimizations should be switched off and asks the runtime to do
 * so through ICorDebugFunction5. The gate combines two session options with a runtime version
 * check for the function's app domain, then skips modules judged possibly debug-compiled, and
 * finally reads and sets the optimization flag. DeOptimizeIfNeededSafe is the entry point and
 * routes exceptions from the whole chain through the logger's CatchAsOuterDataError.
 */
using System;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.Diagnostics;
using JetBrains.Interop.WinApi;
using JetBrains.UI.Interop;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Utils;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging.Win32.CorFunctionDeOptimizer;

[DebuggerSessionComponent(typeof(CorDebuggerType))]
public class CorFunctionsDeOptimizer : ICorFunctionDeOptimizer
{
    private readonly CorDebuggerSession mySession;
    private readonly ExternalCodeInfoProvider<ICorFrame, ICorDebugType> myExternalCodeInfoProvider;
    private readonly ILogger myLogger;

    public CorFunctionsDeOptimizer(
        CorDebuggerSession session,
        ExternalCodeInfoProvider<ICorFrame, ICorDebugType> externalCodeInfoProvider,
        ILogger logger)
    {
        mySession = session;
        myExternalCodeInfoProvider = externalCodeInfoProvider;
        myLogger = logger;
    }

    /// <summary>
    /// All three must hold: external source debugging, de-optimization on step-in and breakpoints,
    /// and a supported runtime; the options come first, so the runtime version is looked up only
    /// when both are on.
    /// </summary>
    public bool IsDeOptimizationIsEnabled(ulong appDomainId)
    {
        IDebuggerSessionOptions debuggerSessionOptions = mySession.Options;
        return debuggerSessionOptions.EnableExternalSourceDebug
               && debuggerSessionOptions.DeOptimizeMethodsOnStepInAndMethodsWithBreakpoints
               && IsRuntimeSupported(appDomainId);
    }

    private bool IsRuntimeSupported(ulong appDomainId)
    {
        Version? runtimeVersion = RuntimeVersionUtil.GetRuntimeVersion(mySession.AppDomainsManager, appDomainId);

        // An unknown version counts as unsupported, so de-optimization stays off rather than being
        // attempted blind.
        if (runtimeVersion == null)
        {
            myLogger.Warn("Can't determine runtime version. Treat runtime as not supported for deoptimization");

            return false;
        }

        // For example, runtime 8.0 on Linux fails the final check and returns false, 8.0 on
        // Windows returns true, and 9.0 or later returns true on any platform.
        if (runtimeVersion < RuntimeVersionUtil.NET_8_VERSION)
            return false;

        // net9+ works under any platform (including .NET 10, for instance)
        // net8 works under Windows only
        return PlatformUtil.IsRunningUnderWindows || runtimeVersion >= RuntimeVersionUtil.NET_9_VERSION;
    }

    public bool DeOptimizeIfNeededSafe(
        ICorDebugFunction function,
        CorAppDomainsInfo.CorModuleInfo corModuleInfo) =>
        myLogger.CatchAsOuterDataError(() => DeOptimizeIfNeeded(function, corModuleInfo));

    /// <summary>
    /// Returns true only when DisableOptimizations was called and succeeded; every earlier exit,
    /// including functions already de-optimized, returns false.
    /// </summary>
    private bool DeOptimizeIfNeeded(
        ICorDebugFunction function,
        CorAppDomainsInfo.CorModuleInfo corModuleInfo)
    {
        // Make sure the debugger was built with integrated runtime de-optimisation support.
        // And that we want to perform de-optimisation.
        if (!IsDeOptimizationIsEnabled(corModuleInfo.AppDomain.Id))
            return false;

        myLogger.WhenTrace()?.Log("Checking to deoptimize function");

        // If the function doesn't support ICorDebugFunction5, there's nothing we can do.
        ICorDebugFunction5 function5 = function.QueryInterfaceOrNull<ICorDebugFunction5>();

        if (function5 == null)
        {
            myLogger.WhenTrace()?
                .Log("Function doesn't implement ICorDebugFunction5 interface. Exiting");

            return false;
        }

        // Checked before querying the flag, so functions in modules treated as debug-compiled
        // never reach the COM optimization calls.
        if (IsMayBeDebugCompiledAssembly(corModuleInfo))
        {
            myLogger.WhenTrace()?.Log(
                "Function is owned by a module which is marked as debug-friednly or we couldn't determine this fact."
                + " Suppose that the code inside this module is not optimized. Exiting.");

            return false;
        }

        // A failed query is logged as a warning and ends the attempt, since the current flag value
        // is unknown.
        if (((HResults)function5.AreOptimizationsDisabled(out bool optimizationDisabled)).Failed())
        {
            myLogger.Warn("AreOptimizationsDisabled failed. Exiting");

            return false;
        }

        // If optimisations are already disabled, then we don't need to do anything...
        if (optimizationDisabled)
        {
            myLogger.WhenTrace()?.Log("Optimizations are already disabled. Exiting");

            return false;
        }

        if (((HResults)function5.DisableOptimizations()).Failed())
        {
            // this may happen for .NET 9 and .NET 8
            myLogger.Warn(
                $"Error on disabling optimisations for : " +
                $"{function.GetModule().GetNameSafe()} module, function: {function.GetToken()}");

            return false;
        }

        myLogger.WhenTrace()?.Log("DisableOptimizations is succesfully called");
        return true;
    }

    /// <summary>
    /// Returns true when the module should be skipped. The Roslyn debuggable check is tried first.
    /// Without it, a module with no assembly name is skipped, and otherwise only an explicit
    /// ExternalCode answer from the external code provider lets de-optimization go ahead.
    /// </summary>
    private bool IsMayBeDebugCompiledAssembly(IModuleInfo corModuleInfo)
    {
        using var _ = PerfStatCookie.MeasureScope("IsMayBeDebugCompiledAssembly");

        var isRoslynCompiledAsDebugFriendly = corModuleInfo.IsRoslynCompiledAsDebugFriendly();

        // A definite answer from the attribute check, true or false, is final and the provider is
        // never consulted.
        if (isRoslynCompiledAsDebugFriendly is { } result)
            return result;
        
        myLogger.WhenTrace()?.Log(
            "Can't determine whether it is a debug compiled assembly by checking $DebuggableAttribute");

        // Any missing link in the Metadata, MetadataAssembly or AssemblyName chain yields null
        // here.
        var assemblyMetadata = corModuleInfo.Metadata?.MetadataAssembly?.AssemblyName;

        if (assemblyMetadata == null)
        {
            return true;
        }

        using var perfCookie = myLogger.PerformanceCookie(
            $"Obtaining info whether the assembly \"{assemblyMetadata}\" is external code");

        // The lookup runs inside the performance cookie so its cost is recorded against this
        // assembly name.
        var externalCodeInfo = myExternalCodeInfoProvider.GetExternalCodeInfoUsingAssembly(assemblyMetadata);

        if (externalCodeInfo == ExternalCodeInfo.Unsure)
        {
            myLogger.WhenTrace()?.Log(
                "We won't do de-optimization for this function since we are not sure this function is in external code");
        }

        // With Unsure the trace above is written but the result is still true, the same as for any
        // other answer that is not ExternalCode.
        return externalCodeInfo != ExternalCodeInfo.ExternalCode;
    }
}
