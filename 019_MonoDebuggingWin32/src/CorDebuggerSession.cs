using System.Collections.Generic;
using Debugger.Common;
using Debugger.Common.ManagedSymbols;
using JetBrains.Collections.Viewable;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Debugee;
using Mono.Debugging.Evaluation;
using Mono.Debugging.ModuleSymbols;
using Mono.Debugging.Win32.CorAppDomainsInfo;
using Mono.Debugging.Tools;
using Mono.Debugging.Win32.CorDebugThreadTools;
using Mono.Debugging.Win32.CorMethodCalls;
using Mono.Debugging.Win32.Evaluation;
using Mono.Debugging.Win32.RazorPathResolution;
using Mono.Debugging.Win32.Threads;
using Mono.Debugging.Win32.TypeSystem;

namespace Mono.Debugging.Win32
{
  /// <summary>
  /// The session of the CLR debugging API engine: the debuggee process (live or a dump), its run state and the
  /// session's SOS host. Desktop and CoreCLR sessions derive from it.
  /// </summary>
  public abstract partial class CorDebuggerSession : DebuggerSession<ICorValue>
  {
    protected CorDebuggerSession(Lifetime lifetime, ILogger logger, DebuggerSessionOptions options,
      IExpressionRangeProvider expressionRangeProvider, ISourceHashCheckerProvider hashCheckerProvider,
      IRazorFilePathResolverManager razorPathResolverManager, IStackWalkerFactory stackWalkerFactory)
      : base(lifetime, logger, options)
    {
      RazorPathResolverManager = razorPathResolverManager;
      StackWalkerFactory = stackWalkerFactory;
    }

    public abstract bool IsNetCore { get; }

    public IRazorFilePathResolverManager RazorPathResolverManager { get; }

    public IStackWalkerFactory StackWalkerFactory { get; }

    /// <summary>The debuggee process; null until the session has started or attached.</summary>
    public ICorDebugProcess CorProcess { get; protected set; }

    [Injected]
    public IThreadsManager<ICorThread> ThreadsManager { get; set; }

    /// <summary>Symbols are read from the files next to the modules the runtime reports.</summary>
    public override DebugSymbolsKind SymbolsKind => DebugSymbolsKind.Local;

    public override bool IsMono => false;

    public override IThread ActiveThread => ThreadsManager.ActiveThread;

    public override IEnumerable<IThread> GetThreads() => ThreadsManager.Threads;

    /// <summary>Custom notifications need the notification's class, which the API stand-in cannot look up: nothing to switch.</summary>
    public override void SetEnableCustomNotification(bool enabled)
    {
    }

    /// <summary>Steps the active thread over one source line and lets the debuggee run to it.</summary>
    public override void StepLine()
    {
      ThreadsManager.ActiveThread.Thread.CorDebugThread.CreateStepper(out var stepper);
      stepper.Step(0);
      ThreadsManager.ContinueWithTimeStamp();
    }

    /// <summary>Moves the active thread's IL frame to the offset; with <paramref name="checkOnly"/> only asks whether it can.</summary>
    public override int SetNextStatement(int ilOffset, bool checkOnly)
    {
      ThreadsManager.ActiveThread.Thread.CorDebugThread.GetActiveFrame(out var frame);
      var ilFrame = (ICorDebugILFrame) frame;
      var hr = checkOnly ? ilFrame.CanSetIP((uint) ilOffset) : ilFrame.SetIP((uint) ilOffset);
      if (hr < 0)
        throw new InvalidOperationException($"Cannot set the next statement to IL offset {ilOffset} (0x{hr:X8})");
      return ilOffset;
    }

    /// <summary>The dump file a dump session reads; null for a live process.</summary>
    public string DumpLocation { get; protected set; }

    public bool IsDumpDebug => DumpLocation != null;

    /// <summary>True while the debuggee runs; SOS can inspect it only while it is stopped.</summary>
    public bool IsRunning { get; protected set; }

    /// <summary>The evaluations running now; each lives in the list while it runs.</summary>
    public IViewableList<EvaluationInfo> EvaluationInfos { get; } = new ViewableList<EvaluationInfo>();

    [Injected]
    public SosHost SosHost { get; set; }

    /// <summary>The flow analysis of the paused frames, where the host gives one: which methods virtual calls reached.</summary>
    [Injected]
    public Mono.Debugging.Backend.DFA.IDFAManager IDFAManager { get; set; }

    /// <summary>The application domains the runtime reported, with their assemblies and modules.</summary>
    public new CorAppDomainsManager AppDomainsManager => (CorAppDomainsManager) base.AppDomainsManager;

    public new CorTypeUniverse TypeUniverse => (CorTypeUniverse) base.TypeUniverse;

    /// <summary>The metadata of the debuggee's modules.</summary>
    [Injected]
    public IMetadataStorage<ICorDebugModule> MetadataStorage { get; set; }

    private readonly List<ICorEvalEventSink> myEvalSinks = new List<ICorEvalEventSink>();

    public bool IsEvaluating => EvaluationInfos.Count > 0;

    public void AddEvalSink(ICorEvalEventSink sink)
    {
      lock (myEvalSinks) myEvalSinks.Add(sink);
    }

    public void RemoveEvalSink(ICorEvalEventSink sink)
    {
      lock (myEvalSinks) myEvalSinks.Remove(sink);
    }

    /// <summary>The running evaluations' sinks, which the runtime event processor tells of eval events.</summary>
    public ICorEvalEventSink[] GetSinks()
    {
      lock (myEvalSinks) return myEvalSinks.ToArray();
    }

    /// <summary>Ends the running evaluations when the debuggee exits: their results will never come.</summary>
    public void NotifyExitDuringEvalIfNeeded()
    {
      foreach (var sink in GetSinks())
        sink.OnDebuggeeExited();
    }

    /// <summary>Runs the call on its thread, if the options allow running code in the debuggee, and gives its result.</summary>
    public ICorDebugValue RuntimeInvoke(IStackFrame stackFrame, CorCall call, IValueFetchOptions options)
    {
      if (!options.AllowTargetInvoke)
        throw new TargetInvokeDisabledException();
      return call.Invoke(options.EvaluationTimeout);
    }

    /// <summary>The symbols of a module the runtime reported; null for a module not known to the session.</summary>
    public IModuleSymbols GetModuleSymbols(ICorDebugModule module) => AppDomainsManager.TryGetModuleInfo(module)?.Symbols;

    /// <summary>The metadata of a module; null when it has none.</summary>
    public IMetadataAssemblyInternals GetMetadataForModule(ICorDebugModule module) =>
      ((IModuleMetadataStorage) MetadataStorage).GetMetadataForModule(module);
  }
}
