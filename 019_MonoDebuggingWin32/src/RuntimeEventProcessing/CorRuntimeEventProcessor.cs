/*
 * Turns ICorDebug managed callbacks into session bookkeeping and client-facing debugger events.
 * Each public On* method takes one callback's event args and updates app domain, assembly and
 * module records in CorAppDomainsManager. It binds or rebinds breakpoints, writes debugger output,
 * and sets e.Continue to tell the runtime whether to resume (true) or stay stopped (false). Stop
 * events reset session timestamps, make the stopping thread active and raise a TargetEventArgs
 * through Session.OnTargetEvent. Edit-and-continue remapping spans two callbacks:
 * OnFunctionRemapOpportunity remaps the frame and queues a one-shot handler, and
 * OnFunctionRemapComplete fires that handler after rebinding breakpoints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Debugger.Common;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Debugger.CorApi;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.ComInterop.Eventing;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.Diagnostics;
using JetBrains.Interop.WinApi;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Reader.API;
using JetBrains.UI.Interop;
using JetBrains.Util;
using JetBrains.Util.Special.GeneralUtil;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Client;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.Events;
using Mono.Debugging.Utils;
using Mono.Debugging.Win32.Breakpoints;
using Mono.Debugging.Win32.Breakpoints.DataBreakpoints;
using Mono.Debugging.Win32.CorAppDomainsInfo;
using Mono.Debugging.Win32.Enc;
using Mono.Debugging.Win32.RazorPathResolution;
using Mono.Debugging.Win32.Steppers;
using Mono.Debugging.Win32.Steppers.Impl;
using Mono.Debugging.Win32.Threads;
using Mono.Debugging.Win32.Utils;
using DebuggerOptions = Mono.Debugging.Client.DebuggerOptions;

namespace Mono.Debugging.Win32.RuntimeEventProcessing;

/// <summary>
/// Created per debugger session for CorDebuggerType. The [Injected] properties are assigned after
/// the constructor runs, so the constructor cannot use them.
/// </summary>
[DebuggerSessionComponent(typeof(CorDebuggerType))]
public class CorRuntimeEventProcessor
{
  /// <summary>
  /// Fired only through FrameIPChanged, which the remap-complete handler also calls.
  /// </summary>
  readonly ISignal<FrameIPChangeArg> myOnFrameIpChanged = new Signal<FrameIPChangeArg>();
  /// <summary>
  /// Fired at the end of OnCreateThread, after data breakpoints have seen the new thread and the
  /// output line has been written.
  /// </summary>
  readonly ISignal<CorThreadEventArgs> myOnThreadCreated = new Signal<CorThreadEventArgs>();
  /// <summary>
  /// Fired at the end of OnThreadExit, after the exit line has been written to debugger output.
  /// </summary>
  readonly ISignal<CorThreadEventArgs> myOnThreadExited = new Signal<CorThreadEventArgs>();

  /// <summary>
  /// Used by the stop paths to set the active thread and to map a CorThread to the thread info
  /// placed in TargetEventArgs.
  /// </summary>
  [Injected]
  internal IThreadsManager<ICorThread> ThreadsManager { get; set; }

  [Injected]
  internal CorExceptionEventsProcessor CorExceptionEventsProcessor { get; set; }

  [Injected]
  internal CorDataBreakpoints CorDataBreakpoints { get; set; }

  /// <summary>
  /// OnFunctionRemapComplete fires this after it rebinds breakpoints. Handlers attached with
  /// AdviseOnce run on the next fire only.
  /// </summary>
  public ISignal<CorFunctionRemapCompleteEventArgs> OnFunctionRemapCompleteCalled { get; } =
    new Signal<CorFunctionRemapCompleteEventArgs>();

  /// <summary>
  /// Only stores its dependencies; it subscribes to nothing and starts no work.
  /// </summary>
  public CorRuntimeEventProcessor(ILogger logger, CorDebuggerSession session,
                                  CorAppDomainsManager appDomainsManager,
                                  HeuristicPathResolver heuristicPathResolver,
                                  RazorFilePathResolverManager razorPathResolverManager, ModuleMetadataStorage metadataStorage,
                                  CorBreakpointsManager breakpointsManager,
                                  CorStepper stepper, IEnumerable<IEarlyBreakpointHandler> earlyBreakpointHandlers,
                                  IEnumerable<IBreakpointHandler> breakpointHandlers)
  {
    Session = session;
    AppDomainsManager = appDomainsManager;
    HeuristicPathResolver = heuristicPathResolver;
    RazorPathResolverManager = razorPathResolverManager;
    MetadataStorage = metadataStorage;
    BreakpointsManager = breakpointsManager;
    Stepper = stepper;
    EarlyBreakpointHandlers = earlyBreakpointHandlers;
    BreakpointHandlers = breakpointHandlers;
    Logger = logger;
  }

  public ILogger Logger { get; }
  public CorDebuggerSession Session { get; }
  public CorAppDomainsManager AppDomainsManager { get; }

  public HeuristicPathResolver                                  HeuristicPathResolver        { get; }
  public RazorFilePathResolverManager                           RazorPathResolverManager     { get; }
  public ModuleMetadataStorage                                  MetadataStorage              { get; }
  public CorBreakpointsManager                                  BreakpointsManager           { get; }
  public CorStepper                                             Stepper                      { get; }
  public IEnumerable<IEarlyBreakpointHandler>                   EarlyBreakpointHandlers      { get; }
  public IEnumerable<IBreakpointHandler>                        BreakpointHandlers           { get; }

  public ISource<CorThreadEventArgs> OnThreadCreated => myOnThreadCreated;

  public ISource<CorThreadEventArgs> OnThreadExited => myOnThreadExited;

  public ISource<FrameIPChangeArg> OnFrameIPChanged => myOnFrameIpChanged;

  #region OnFunctionRemapOpportunity

  /// <summary>
  /// Looks up remap data by module MVID, method token, old IL offset and the old function's version
  /// number. Example: old offset 0x12 maps to new offset 0x20, so RemapFunction(0x20) runs. Once
  /// the remap completes, FrameIPChanged reports 0x12 to 0x20.
  /// </summary>
  public void OnFunctionRemapOpportunity(CorFunctionRemapOpportunityEventArgs e)
  {
    try
    {
      var oldFunction = e.OldFunction;
      var oldModule = oldFunction.GetModule();
      var mvid = Session.AppDomainsManager.GetOrCreateModuleInfo(oldModule).Mvid;
      var methodToken = oldFunction.GetToken();
      var thread = e.GetThreadOrThrow();
      var threadId = thread.GetThreadId();
      var oldIlOffset = e.OldILOffset;
      // The version is cast to int for the remapping manager; the same value is used both for the
      // lookup and for marking the entry non-leaf.
      var newVersion = oldFunction.GetVersionNumber();

      // With no remap data for this method the frame is left unremapped; the finally block still
      // resumes the process.
      if (!Session.ActiveStatementsRemappingManager.ContainsKey(mvid, methodToken))
      {
        Logger.WhenTrace()
          ?.Log($"Could not get remapping data for mvid: {mvid}, token: {methodToken}, threadId: {threadId}");
        return;
      }

      // Both frame interfaces are read before the lookup so that the local Remap function can
      // capture them.
      var frame = thread.GetActiveFrame();
      var frame2 = frame.QI<ICorDebugILFrame2>();

      // When the method is known but this offset has no mapping, the frame is remapped to its old
      // offset (for example 0x12 to 0x12) instead of being left untouched.
      if (!Session.ActiveStatementsRemappingManager.TryGetNewRemappingData(mvid, methodToken, oldIlOffset, (int)newVersion, out RemappingData remappingData))
      {
        Logger.Error($"Could not find new IL offset for mvid: {mvid}, token: {methodToken}, threadId: {threadId}, offset: {oldIlOffset}");
        Remap(oldIlOffset);
        return;
      }

      // A leaf entry is recorded as non-leaf under the same mvid, token, offset and version before
      // the remap goes ahead.
      if (remappingData.IsLeaf)
        Session.ActiveStatementsRemappingManager.TrySetIsNonLeaf(mvid, methodToken, oldIlOffset, (int)newVersion);

      Remap(remappingData.NewIlOffset);

      return;


      // RemapFunction exists only on ICorDebugILFrame2, so a frame without it is logged and
      // skipped. AssertSucceeded throws on a failed HRESULT, and the outer catch logs that.
      void Remap(int newOffset)
      {
        if (frame2==null)
        {
          Logger.Warn("frame is null");
          return;
        }

        frame2.RemapFunction((uint)newOffset).AssertSucceeded("frame2.RemapFunction((uint) newOffset)");
        
        // The ICorDebugILFrame is needed only to build the IP-change argument. Without it the
        // remap still happens but no IP change is reported.
        var ilFrame = frame.QI<ICorDebugILFrame>();
        if (ilFrame == null)
          return;

        
        // The IP-change notification is deferred until OnFunctionRemapComplete fires. Subscribers
        // therefore see the frame only after the runtime reports the remap as complete.
        OnFunctionRemapCompleteCalled.AdviseOnce(Lifetime.Eternal, _ =>
        {
          var frameIpChangeArg = new FrameIPChangeArg(thread, ilFrame, oldIlOffset, newOffset);
          FrameIPChanged(frameIpChangeArg);
        });
      }
    }
    catch (Exception exception)
    {
      Logger.Error(exception, "Failed to process OnFunctionRemapOpportunity");
    }
    finally
    {
      // Setting Continue in finally means every path resumes the process, including early returns
      // and exceptions.
      e.Continue = true;
    }
  }

  #endregion

  #region OnFunctionRemapComplete

  public void OnFunctionRemapComplete(CorFunctionRemapCompleteEventArgs e)
  {
    // Every module with the same MVID has its breakpoints rebound, so the same assembly loaded
    // into several app domains is covered.
    var moduleInfo = AppDomainsManager.GetOrCreateModuleInfo(e.Function.GetModule());
    foreach (var module in Session.AppDomainsManager.GetModulesForMvid(moduleInfo.Mvid))
      Session.BreakpointsManager.RebindBreakpointsForModule(module.Module);
    
    // Continue is already true when Fire runs, so a throwing subscriber does not leave it unset.
    e.Continue = true;
    OnFunctionRemapCompleteCalled.Fire(e);
  }

  #endregion

  #region OnCreateProcess

  public void OnCreateProcess(CorProcessEventArgs e)
  {
    Logger.Trace("OnCreateProcess called");

    // NGEN compiler flags are requested only when the option to ignore precompiled assemblies is
    // on; see IgnorePrecompiledAssemblies.
    if (Session.Options.IgnorePrecompiledAssemblies)
      IgnorePrecompiledAssemblies(e);

    // Log messages are enabled only in Run mode; they arrive later through OnLogMessage.
    if (Session.Options.DebugKind == DebuggerOptions.DebugKind.Run)
      e.Process.EnableLogMessages(1).AssertSucceeded("Could not enable log messages on the process.");

    e.Continue = true;

    // Session.OnStarted runs after Continue is set, and the exception-callback subscription is set
    // up after that.
    Session.OnStarted();
    TrySubscribeOnProcessExceptionsOutsideMyCode();
  }

  /// <summary>
  /// Asks for DISABLE_OPTIMIZATION when JIT optimization should be disabled on load, and DEFAULT
  /// otherwise. Failures never throw: one specific HRESULT is traced as the attach case, and any
  /// other failure's message is traced.
  /// </summary>
  void IgnorePrecompiledAssemblies(CorProcessEventArgs e)
  {
    var processFlags = Session.Options.DisableJitOptimizationOnModuleLoad
                         ? CorDebugJITCompilerFlags.CORDEBUG_JIT_DISABLE_OPTIMIZATION
                         : CorDebugJITCompilerFlags.CORDEBUG_JIT_DEFAULT;

    var hr = e.Process.QueryInterface<ICorDebugProcess2>().SetDesiredNGENCompilerFlags(processFlags);
    // See this link for description: https://github.com/microsoft/clrmd/blob/e92434b7d4ce875ee867e80b2828c86a55ded8f9/src/Microsoft.Diagnostics.Runtime/ICorDebug/CorDebug.shared.cs#L445

    if (hr == -2146231277)
    {
      Logger.Trace("The debugger is on the attach operation, SetDesiredNGENCompilerFlags won't do.");
      return;
    }

    // GetExceptionIfFailed returns null for a successful HRESULT, so success logs nothing.
    var exception = hr.GetExceptionIfFailed("Unexpected error calling SetDesiredNGENCompilerFlags.");

    if (exception != null)
      Logger.Trace(exception.Message);
  }

  /// <summary>
  /// The runtime's exit callback is forwarded with exit code 0 and no error report.
  /// </summary>
  public void OnProcessExit(CorProcessEventArgs e) =>
    OnProcessExit(0);

  /// <summary>
  /// Marks CorDebug as terminable first. Pending evaluations are then notified of the exit before
  /// TargetExitedEventArgs is raised to the client.
  /// </summary>
  public void OnProcessExit(int exitCode,
                            [CanBeNull] TargetExitedErrorReport errorReport = null,
                            bool isForceTerminationRequired = false)
  {
    Session.SetCanTerminateCorDebug();

    Logger.Info("Target process exited");

    var eventArgs = new TargetExitedEventArgs(exitCode, errorReport, isForceTerminationRequired);
    
    Session.NotifyExitDuringEvalIfNeeded();
    Session.OnTargetEvent(eventArgs);
  }

  #endregion

  /// <summary>
  /// Exception callbacks are handled entirely by CorExceptionEventsProcessor; this method does not
  /// set e.Continue itself.
  /// </summary>
  public void OnException2(CorException2EventArgs e)
  {
    CorExceptionEventsProcessor.OnException2(e);
  }

  public void OnExceptionUnwind2(CorExceptionUnwind2EventArgs e)
  {
    CorExceptionEventsProcessor.OnExceptionUnwind2(e);
  }

  /// <summary>
  /// Data breakpoint refresh after a collection is delegated, and e.Continue is not set here.
  /// </summary>
  public void OnAfterGarbageCollection(CorProcessEventArgs e)
  {
    CorDataBreakpoints.OnAfterGarbageCollection();
  }

  public void ProcessDataBreakpointTriggered(CorDataBreakpointEventArgs e) =>
    CorDataBreakpoints.ProcessDataBreakpointTriggered(e);

  #region OnCreateAppDomain

  /// <summary>
  /// Id and name are read for the output message; registering the domain goes through GetOrCreate,
  /// so a domain already known is not added twice.
  /// </summary>
  public void OnCreateAppDomain(CorAppDomainEventArgs e)
  {
    var appDomain = e.AppDomain;

    var appDomainId = appDomain.GetID();
    var appDomainName = appDomain.GetName();

    AppDomainsManager.GetOrCreateAppDomainInfo(appDomain);

    e.Continue = true;
    Session.OnDebuggerOutput(false, $"Loaded application domain \'{appDomainName} (id {appDomainId})\'");
  }

  #endregion

  #region OnAppDomainExit

  /// <summary>
  /// The domain is removed from DebuggingHelper before the manager's map. A domain missing from the
  /// map is only traced, and the process still resumes.
  /// </summary>
  public void OnAppDomainExit(CorAppDomainEventArgs e)
  {
    var appDomain = e.AppDomain;
    var appDomainId = appDomain.GetID();
    var appDomainName = appDomain.GetName();

    Session.DebuggingHelper.RemoveAppDomain(appDomainId);

    if (!AppDomainsManager.RemoveAppDomianInfo(appDomain))
      Logger.Trace("Failed to unload app domain {0} (id {1}) because it's not found in map. Possibly already unloaded.",
                   appDomainName, appDomainId);

    e.Continue = true;
    Session.OnDebuggerOutput(false, $"Unloaded application domain \'{appDomainName} (id {appDomainId})\'");
  }

  #endregion

  #region OnAssemblyLoad

  /// <summary>
  /// Registers the assembly after reporting it in debugger output, then resumes.
  /// </summary>
  public void OnAssemblyLoad(CorAssemblyEventArgs e)
  {
    var assembly = e.Assembly;

    var assemblyName = assembly.GetName();
    Session.OnDebuggerOutput(false, $"Loaded Assembly '{assemblyName}'");

    AppDomainsManager.GetOrCreateAssemblyInfo(assembly);

    e.Continue = true;
  }

  #endregion

  #region OnAssemblyUnload

  /// <summary>
  /// Removes the assembly's records through the CorAppDomainsInfoUntil helper, then resumes.
  /// </summary>
  public void OnAssemblyUnload(CorAssemblyEventArgs e)
  {
    var assembly = e.Assembly;

    var assemblyName = assembly.GetName();
    Session.OnDebuggerOutput(false, $"Unloaded Module '{assemblyName}'");

    CorAppDomainsInfoUntil.RemoveAssemblyInfo(AppDomainsManager, assembly);

    e.Continue = true;
  }

  #endregion

  #region OnModuleLoad

  /// <summary>
  /// Continue is set before any work, so early returns leave the process resuming. The steps run in
  /// order: optional JIT flags, module info, Just My Code, path resolvers, the ModuleLoaded event,
  /// then EnC deltas and breakpoint binding. Modules without metadata or an assembly name are still
  /// reported but are not bound here.
  /// </summary>
  public void OnModuleLoad(CorModuleEventArgs e)
  {
    e.Continue = true;

    var module = e.Module;
    var moduleNameRaw = module.GetNameSafe();
    var appDomain = e.AppDomain;
    var appDomainId = appDomain.GetID();
    var appDomainName = appDomain.GetName();

    // The parsed path supplies the name for the perf scope and the output messages.
    var fileSystemPath = FileSystemPath.TryParse(moduleNameRaw);
    using (var performanceScope = PerfStatCookie.MeasureScope($"OnModuleLoad: {fileSystemPath.Name}"))
    {
      // JIT optimization is disabled per module only in Run mode with the option set; attached
      // processes keep their flags.
      if (Session.Options.DebugKind == DebuggerOptions.DebugKind.Run &&
          Session.Options.DisableJitOptimizationOnModuleLoad)
        DisableJitOptimizationForModule(module, fileSystemPath);

      Session.OnDebuggerOutput(false,
                               $"Loading module {fileSystemPath} in application domain {appDomainId}:{appDomainName}");
      var moduleInfo = AppDomainsManager.GetOrCreateModuleInfo(module);

      // In Run mode a module counts as user code only when its internal symbols are loaded. Attach
      // mode leaves the runtime's Just My Code state alone.
      var userSymbols = moduleInfo.Symbols.GetInternalSymbolsInfo().AreLoaded;
      if (Session.Options.DebugKind == DebuggerOptions.DebugKind.Run)
        module.SetJustMyCode(userSymbols);

      var metadata = moduleInfo.Metadata;
      var metadataAssembly = metadata?.MetadataAssembly;
      var assemblyPath = metadata?.AssemblyPath;
      
      // assemblyFile is null when there is no metadata or the path is empty, so
      // ModuleLoadedEventArgs can carry a null file.
      var assemblyFile = assemblyPath.IsNullOrEmpty() ? null : assemblyPath.FileAccessPath;
      var assemblyDir = assemblyPath?.Parent;

      if (Session.Options.EnableHeuristicPathResolve && !assemblyDir.IsNullOrEmpty())
        HeuristicPathResolver.AddDirectory(assemblyDir);
      
      // The Razor resolver lives as long as moduleInfo.Lifetime.
      if (metadata != null)
        RazorPathResolverManager.CreateAndAddResolver(metadata, moduleInfo.Lifetime);

      Session.RaiseModuleLoaded(new ModuleLoadedEventArgs(moduleInfo, assemblyFile, appDomainName));

      Logger.Trace($"Module is compiled in Debug mode: {
        ModuleInfoEx.IsRoslynCompiledAsDebugFriendly(moduleInfo)}");

      if (metadataAssembly?.AssemblyName == null)
      {
        Logger.Trace($"Module {fileSystemPath} doesn't have metadata or valid assembly name");
        return;
      }
     
      // EnC deltas are applied before breakpoints are bound. A failure is logged, and binding
      // still goes ahead.
      if (!Session.EncDeltaApplier.ApplyDeltasIfNeeded(moduleInfo, out var failure))
        Logger.Error(failure);

      BreakpointsManager.BindBreakEventsForModule(module);
    }
  }

  #endregion

  #region OnUpdateModuleSymbols

  /// <summary>
  /// Only OnUpdateModuleSymbols and OnModuleLoad callback types are handled; the process resumes
  /// either way. The stream bytes replace the module's symbols using Session.SymbolsKind. On
  /// failure the reason is traced and nothing is bound. On success the module is always marked Just
  /// My Code, unlike OnModuleLoad.
  /// </summary>
  public void OnUpdateModuleSymbols(CorUpdateModuleSymbolsEventArgs e)
  {
    e.Continue = true;

    if (e.CallbackType != ManagedCallbackType.OnUpdateModuleSymbols && e.CallbackType != ManagedCallbackType.OnModuleLoad)
      return;

    try
    {
      var bytes = e.Stream.ToByteArray();
      var module = e.Module;
      var moduleInfo = AppDomainsManager.GetOrCreateModuleInfo(module);

      var metadata = moduleInfo.Metadata;
      if (metadata != null)
        RazorPathResolverManager.CreateAndAddResolver(metadata, moduleInfo.Lifetime);
      
      var moduleName = module.GetNameSafe();
      var result = moduleInfo.Symbols.Update(bytes, Session.SymbolsKind);
      if (!result.IsSuccess)
      {
        Logger.Trace($"Could not create reader for module {moduleName}, reason: {result.GetFailureReason()}");
        return;
      }

      if (Session.Options.EnableHeuristicPathResolve)
      {
        // Documents without a Url are dropped before their URLs are passed to the heuristic
        // resolver.
        var documentsUrl = moduleInfo.Symbols.GetDocuments(SymbolsSourceType.Internal)
                                     .SelectNotNull(x => x.Url);
        HeuristicPathResolver.AddDocumentInfos(documentsUrl);
      }

      module.SetJustMyCode(true);
      Logger.Trace($"The reader is successfully created for module: {moduleName}");

      BreakpointsManager.BindBreakEventsForModule(module);
    }
    catch (Exception e1)
    {
      // Any failure in reading, updating or binding is logged; Continue was already set at the
      // top.
      Logger.Error(e1, "Failed to process OnUpdateModuleSymbols");
    }
  }

  #endregion

  #region OnModuleUnload

  /// <summary>
  /// Needs both the app domain info and its module info, and logs and returns if either is missing.
  /// ModuleUnloaded is raised before the module info is removed. This method does not set
  /// e.Continue.
  /// </summary>
  public void OnModuleUnload(CorModuleEventArgs e)
  {
    var appDomain = e.AppDomain;
    var appDomainId = appDomain.GetID();
    var module = e.Module;
    var appDomainName = appDomain.GetName();
    var moduleNameRaw = module.GetNameSafe();
    var moduleName = FileSystemPath.TryParse(moduleNameRaw);
    var appDomainInfo = AppDomainsManager.TryGetAppDomainInfo(appDomain);
    if (appDomainInfo == null)
    {
      Logger.Trace("Failed unload module {0} for app domain {1} (id {2}) because app domain was not found or already unloaded\n",
                   moduleName, appDomainName,
                   appDomainId);
      return;
    }

    var moduleInfo = appDomainInfo.TryGetModuleInfo(e.Module);
    if (moduleInfo == null)
    {
      Logger.Trace("Failed unload module {0} for app domain {1} (id {2}) because the module was not found or already unloaded\n",
                   moduleName, appDomainName,
                   appDomainId);
      return;
    }

    var assemblyPath = moduleInfo.Metadata?.AssemblyPath;
    // Same null-for-empty rule as in OnModuleLoad, so the unload event can carry a null path.
    var assemblyPathString = assemblyPath.IsNullOrEmpty() ? null : assemblyPath.FileAccessPath;
    Session.RaiseModuleUnloaded(new ModuleLoadedEventArgs(moduleInfo, assemblyPathString, appDomainName));
    Mono.Debugging.Win32.Utils.CorAppDomainsInfoUntil.RemoveModuleInfo(appDomainInfo, module);
  }

  #endregion

  #region OnCreateThread

  /// <summary>
  /// AssertSucceeded throws when GetID fails. Data breakpoints, output and the signal are then all
  /// skipped.
  /// </summary>
  public void OnCreateThread(CorThreadEventArgs e)
  {
    var thread = e.GetThreadOrThrow();
    var threadId = 0u;
    HResultsEx.AssertSucceeded(thread.GetID(out threadId), "Could not get the ID of a Thread.");

    CorDataBreakpoints.OnThreadCreated(thread);
    Session.OnDebuggerOutput(false, $"Started Thread {threadId}");

    myOnThreadCreated.Fire(e);
  }

  #endregion

  #region OnThreadExit

  public void OnThreadExit(CorThreadEventArgs e)
  {
    var thread = e.GetThreadOrThrow();
    var threadId = 0u;
    HResultsEx.AssertSucceeded(thread.GetID(out threadId), "Could not get the ID of a Thread.");

    Session.OnDebuggerOutput(false, $"Exited Thread {threadId}");

    myOnThreadExited.Fire(e);
  }

  #endregion

  /// <summary>
  /// Continue is set first. The cross-thread dependency signal fires only when the thread has a
  /// current notification and the session is stopped in an evaluation. For example, IsRunning false
  /// and IsEvaluating true fires it, while IsEvaluating false returns.
  /// </summary>
  public void OnCustomNotification(CorCustomNotificationEventArg e)
  {
    e.Continue = true;
    try
    {
      var corThread = e.GetThreadOrThrow();
      var customNotification = corThread.GetCurrentCustomDebuggerNotification();
      if (customNotification == null)
        return;
      if (Session.IsRunning || !Session.IsEvaluating)
        return;

      Session.CrossThreadDependencyNotified.Fire(CorThread.Create(corThread));
    }
    catch (Exception exception)
    {
      Logger.Error(exception, "Failed to process CustomDebuggerNotification event");
    }
  }

  #region OnDebuggerError

  /// <summary>
  /// The process stays stopped. Termination is queued onto the main thread instead of running
  /// inside the callback, and the report carries the HRESULT and its message.
  /// </summary>
  public void OnDebuggerError(CorDebuggerErrorEventArgs e)
  {
    e.Continue = false;
    var message = e.HResult.GetFullMessageForHr();

    Logger.Warn($"Debugger Error: {message}\n");
    Session.QueuedTasks.QueueRuntimeEventToMainThread("Force termination",
                                                      () =>
                                                      {
                                                        Session.TerminateOnUnrecoverableError(
                                                          new TargetExitedErrorReport(e.HResult, message));
                                                      });
  }

  #endregion

  #region OnNameChange

  /// <summary>
  /// Uses the stored id and name of the event's app domain; an unknown domain is ignored.
  /// e.Continue is not set here.
  /// </summary>
  public void OnNameChange(CorThreadEventArgs e)
  {
    var appDomain = AppDomainsManager.TryGetAppDomainInfo(e.AppDomain);
    if (appDomain == null)
      return;

    Session.RaiseAppDomainNameChanged(new AppDomainNameChangedEventArgs(appDomain.Id, appDomain.Name));
  }

  #endregion

  /// <summary>
  /// Each eval sink is called in its own try, so one throwing sink does not stop the rest. The
  /// timestamp is bumped first, and the process stays stopped afterwards.
  /// </summary>
  public void OnEvalComplete(CorEvalEventArgs e)
  {
    Session.IncrementDebuggeeTimestamp();
    foreach (var eventSinks in Session.GetSinks())
      try
      {
        eventSinks.OnComplete(this, e);
      }
      catch (Exception exception)
      {
        Logger.Error(exception);
      }

    e.Continue = false;
  }

  /// <summary>
  /// Same sink loop as OnEvalComplete, but e.Continue is not set here.
  /// </summary>
  public void OnEvalException(CorEvalEventArgs e)
  {
    Session.IncrementDebuggeeTimestamp();
    foreach (var eventSinks in Session.GetSinks())
      try
      {
        eventSinks.OnException(this, e);
      }
      catch (Exception exception)
      {
        Logger.Error(exception);
      }
  }

  /// <summary>
  /// Forwards the level, switch name and message to the session, then resumes.
  /// </summary>
  public void OnLogMessage(CorLogMessageEventArgs e)
  {
    Logger.Trace($"OnLogMessage: {e.Message.QuoteIfNeeded()}");
    Session.OnTargetDebug(e.Level, e.LogSwitchName, e.Message);
    e.Continue = true;
  }

  #region OnClassLoad

  /// <summary>
  /// Metadata is invalidated only for a module the manager already knows, but break events are
  /// bound whether or not it is known.
  /// </summary>
  public void OnClassLoad(CorClassEventArgs args)
  {
    var module = args.Class.GetModule();
    var moduleName = module.GetNameSafe();

    Logger.Trace($"Class load event received for module {moduleName}. Resetting it's metadata.");

    AppDomainsManager.TryGetModuleInfo(module)?.InvalidateModuleMetadata();

    BreakpointsManager.BindBreakEventsForModule(module);
  }

  #endregion

  #region OnBreakpoint

  /// <summary>
  /// Checks run in order: skip during an evaluation unless NeedStopOnBreakpoint is set, then early
  /// handlers, then queued callbacks, then regular handlers, then the manager's decision. A handler
  /// that returns true ends processing with e.Continue still false. A breakpoint the manager does
  /// not know resumes the process.
  /// </summary>
  public void OnBreakpoint(CorBreakpointEventArgs e)
  {
    if (Session.IsEvaluating && !Session.NeedStopOnBreakpoint)
    {
      Logger.Warn("Breakpoint is triggered on evaluation under lock, continue.");
      Logger.Warn($"Current evaluations: [{
        string.Join(", ", Session.EvaluationInfos.Select(info => info.EvalDescription))}]");
      e.Continue = true;
      return;
    }

    e.Continue = false;

    var currentThread = CorThread.Create(e.GetThreadOrThrow());
    Logger.Trace($"Breakpoint is triggered on thread {currentThread.ThreadId}");

    // Timestamps, handles and threads are reset before any handler runs, even when a handler later
    // claims the breakpoint.
    Session.ResetTimeStampHandlesAndThreads();
    var process = currentThread.CorDebugThread.GetProcess();

    foreach (var earlyBreakpointHandler in EarlyBreakpointHandlers)
      if (earlyBreakpointHandler.TryHandleBreakpoint(currentThread, e.Breakpoint))
      {
        Logger.Trace($"Breakpoint is handled by {earlyBreakpointHandler}, continue.");
        return;
      }

    // If the process still has queued callbacks for this thread, the breakpoint resumes before the
    // regular handlers see it.
    if (process.HasQueuedCallbacks(currentThread.CorDebugThread))
    {
      e.Continue = true;
      return;
    }

    foreach (var breakpointHandler in BreakpointHandlers)
      if (breakpointHandler.TryHandleBreakpoint(currentThread, e.Breakpoint))
      {
        Logger.Trace($"Breakpoint is handled by {breakpointHandler}, continue.");
        return;
      }

    var breakEvent = BreakpointsManager.GetBreakpoint(e.Breakpoint);
    try
    {
      // If ShouldContinueOnBreakpoint throws, the exception is logged and execution falls through
      // to a stop instead of resuming.
      if (breakEvent == null || BreakpointsManager.ShouldContinueOnBreakpoint(currentThread, e.Breakpoint))
      {
        e.Continue = true;
        return;
      }
    }
    catch (Exception exception)
    {
      Logger.Error(exception, "ShouldContinueOnBreakpoint() has thrown an exception");
    }

    if (Session.NeedStopOnBreakpoint)
      Session.OnBreakOnEvaluation.Fire();

    // All steppers are deactivated so a pending step does not complete after the breakpoint stop
    // is reported.
    Stepper.DeactivateAll();
    ThreadsManager.SetActiveThread(currentThread);

    var eventType = breakEvent == null ? TargetEventType.UnhandledException : TargetEventType.TargetHitBreakpoint;
    var eventArgs = new TargetEventArgs(eventType)
    {
      Process = Session.GetProcessInfo(),
      Thread = ThreadsManager.GetThread(currentThread),
      BreakEvent = breakEvent
    };
    Session.OnTargetEvent(eventArgs);
  }

  #endregion

  #region OnStepComplete

  /// <summary>
  /// Skipped during an evaluation unless NeedStopOnBreakpoint is set. Stepper.HandleStepComplete
  /// may consume the step by returning true; the method then returns with the process stopped and
  /// no event raised.
  /// </summary>
  public void OnStepComplete(CorStepCompleteEventArgs e)
  {
    if (Session.IsEvaluating && !Session.NeedStopOnBreakpoint)
    {
      e.Continue = true;
      return;
    }

    e.Continue = false;

    var thread = CorThread.Create(e.GetThreadOrThrow());
    var data = CorAfterStepState.CreateState(Session, thread, e.Stepper, e.StepReason);

    if (Stepper.HandleStepComplete(thread, data))
      return;

    Session.ResetTimeStampHandlesAndThreads();
    ThreadsManager.SetActiveThread(thread);

    // logData is null when the session stepper has no StepperLogger.
    var logData = Session.Stepper.StepperLogger?.DumpLog(thread.ThreadId);
    var eventArgs = new StepCompletedTargetEventArgs(logData)
    {
      Process = Session.GetProcessInfo(),
      Thread = ThreadsManager.GetThread(thread)
    };
    Session.OnTargetEvent(eventArgs);
  }

  #endregion

  #region OnBreak

  /// <summary>
  /// During an evaluation the break either fires OnBreakOnEvaluation and stops, or resumes when
  /// NeedStopOnBreakpoint is false. On Windows a stop inside Debugger.Launch becomes a step out
  /// instead of a TargetStopped event.
  /// </summary>
  public void OnBreak(CorThreadEventArgs e)
  {
    if (Session.IsEvaluating)
    {
      if (Session.NeedStopOnBreakpoint)
        Session.OnBreakOnEvaluation.Fire();
      else
      {
        e.Continue = true;
        return;
      }
    }

    Session.ResetTimeStampHandlesAndThreads();

    e.Continue = false;

    var corThread = e.GetThreadOrThrow();
    var thread = CorThread.Create(corThread);
    ThreadsManager.SetActiveThread(thread);

    if (PlatformUtil.IsRunningUnderWindows)
    {
      var corFrame = corThread.TryGetActiveFrame();
      if (corFrame is not null && corFrame.IsDebuggerLaunch(Session))
      {
        Logger.Info("Stopped on Debugger.Launch. Do Step Out");
        Session.StepOut();
        return;
      }
    }

    var eventArgs = new TargetEventArgs(TargetEventType.TargetStopped)
    {
      Process = Session.GetProcessInfo(),
      Thread = ThreadsManager.GetThread(thread)
    };

    Session.OnTargetEvent(eventArgs);
  }

  #endregion

  /// <summary>
  /// Public entry for raising IP changes; the deferred remap handler also calls it.
  /// </summary>
  public void FrameIPChanged(FrameIPChangeArg arg) =>
    myOnFrameIpChanged.Fire(arg);

  /// <summary>
  /// Requests disabled optimization plus EnC. Success returns silently. One specific HRESULT is
  /// traced as a ZAP module, and any other failure is traced with the rendered exception message,
  /// so nothing throws.
  /// </summary>
  void DisableJitOptimizationForModule(ICorDebugModule currentModule, FileSystemPath currentModuleName)
  {
    var hr = currentModule.QueryInterface<ICorDebugModule2>().SetJITCompilerFlags(CorDebugJITCompilerFlags.CORDEBUG_JIT_DISABLE_OPTIMIZATION |
                                                                                   CorDebugJITCompilerFlags.CORDEBUG_JIT_ENABLE_ENC);
    if (!hr.FAILED())
      return;
    if (hr == -2146233571)
    {
      Logger.Trace("Could not set CORDEBUG_JIT_DISABLE_OPTIMIZATION for the Module {0} because it's a ZAP module.",
                   currentModuleName.QuoteIfNeeded());
    }
    else
    {
      Logger.Trace(
        "Unexpected error setting CORDEBUG_JIT_DISABLE_OPTIMIZATION for the Module {0}. {1}",
        currentModuleName.QuoteIfNeeded(),
        hr.GetExceptionIfFailed().RenderException().Message);
    }
  }
  
  /// <summary>
  /// Needs ICorDebugProcess8 and is skipped for attached sessions. Each value of
  /// ProcessExceptionsOutsideMyCode during the session lifetime is applied as an int flag. Errors
  /// are logged, not rethrown.
  /// </summary>
  void TrySubscribeOnProcessExceptionsOutsideMyCode()
  {
    var process8 = Session.CorProcess.QI<ICorDebugProcess8>();
    if (process8 == null)
    {
      Logger.Info("CorDebugProcess is not ICorDebugProcess8, can't customize break on exceptions outside of my code");
      return;
    }

    if (Session.DebugKind == DebuggerOptions.DebugKind.Attach)
      return;

    Session.Options.ProcessExceptionsOutsideMyCode.Advise(Session.Lifetime, breakOnOutsideException =>
    {
      try
      {
        Logger.Info($"Set EnableExceptionCallbacksOutsideOfMyCode {breakOnOutsideException}");
        process8.EnableExceptionCallbacksOutsideOfMyCode(breakOnOutsideException.ToInt())
                .AssertSucceeded(
                  "process8.EnableExceptionCallbacksOutsideOfMyCode(enabled.ToInt())");
      }
      catch (Exception e)
      {
        Logger.Error(e, "Failed to EnableExceptionCallbacksOutsideOfMyCode");
      }
    });
  }
}
