using System;
using System.Collections.Generic;
using System.Threading;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.PathResolution;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Events;
using Mono.Debugging.Client.StartInfos;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Threading;
using Mono.Debugging.Tools;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Client
{
  /// <summary>
  /// The engine-neutral half of a debugging session: its options, the debuggee's stop count, the evaluation
  /// state, and the events the IDE gets (stops, exits, output). Each engine's session derives from it and is
  /// a session component of its debugger type; the session's other components are injected.
  /// </summary>
  public abstract class DebuggerSession<TValue> : IDebuggerSessionInternal<TValue> where TValue : class
  {
    private readonly Signal<Unit> myAfterContinueCalled = new Signal<Unit>();
    private int myDebuggeeTimestamp;

    protected DebuggerSession(Lifetime lifetime, ILogger logger, DebuggerSessionOptions options)
    {
      Lifetime = lifetime;
      Logger = logger;
      Options = options;
    }

    public Lifetime Lifetime { get; }

    public ILogger Logger { get; }

    public DebuggerSessionOptions Options { get; }

    public IEvaluationOptions EvaluationOptions => Options.EvaluationOptions;

    [Injected] public IQueuedTasks QueuedTasks { get; set; }

    [Injected] public IOperationsController OperationsController { get; set; }

    [Injected] public ITypeUniverse TypeUniverse { get; set; }

    [Injected] public IAppDomainsManager AppDomainsManager { get; set; }

    [Injected] public IBackendModulesManager BackendModulesManager { get; set; }

    [Injected] public Mono.Debugging.ModuleSymbols.External.IModulesExternalSymbolsProvider ModulesExternalSymbolsProvider { get; set; }

    [Injected] public IManagedSymbolReaderFactory SymbolReaderFactory { get; set; }

    [Injected] public IPathResolutionManager PathResolutionManager { get; set; }

    [Injected] public IEnumerable<IBreakpointTraceHandler> BreakpointTraceHandler { get; set; } = Array.Empty<IBreakpointTraceHandler>();

    [Injected] public IDebuggingHelper<TValue> DebuggingHelper { get; set; }

    [Injected] public Mono.Debugging.Backend.EvaluateResultValueTracker.IEvaluateResultTracker ImmediateEvaluationResultTracker { get; set; }

    [Injected] public Mono.Debugging.Backend.EvaluateResultValueTracker.IEvaluateResultHolder ImmediateEvaluateResultHolder { get; set; }

    [Injected] public Mono.Debugging.Evaluation.IExpressionEvaluators Evaluators { get; set; }

    [Injected] public IInteractiveBehaviourHandler InteractiveBehaviourHandler { get; set; }

    /// <summary>No custom breakpoint action is handled here, so the debuggee stays stopped; an engine with such actions overrides this.</summary>
    public virtual bool HandleCustomActionHandlers<TModule>(BreakEvent breakpoint, BreakEventInfo<TModule> breakEventInfo, CallStacks.IStackFrame frame) => false;

    public abstract DebugSymbolsKind SymbolsKind { get; }

    public abstract bool IsMono { get; }

    public virtual bool IsIl2Cpp => false;

    private Debugee.DebugeeRuntime myDebugeeRuntime;

    /// <summary>Worked out on first use, once the debuggee is up.</summary>
    public Debugee.DebugeeRuntime DebugeeRuntime => myDebugeeRuntime ??= CalculateDebugeeRuntime();

    protected virtual Debugee.DebugeeRuntime CalculateDebugeeRuntime() => null;

    public bool TargetProcessCouldBeLocatedOnAnotherMachine => Options.IsRemoteDebug;

    public DebugKind DebugKind => Options.DebugKind;

    public int DebuggeeTimestamp => myDebuggeeTimestamp;

    /// <summary>Called each time the debuggee runs: values cached while it was stopped become old.</summary>
    public void IncrementDebuggeeTimestamp() => Interlocked.Increment(ref myDebuggeeTimestamp);

    public abstract IThread ActiveThread { get; }

    public abstract IEnumerable<IThread> GetThreads();

    public abstract void SetEnableCustomNotification(bool enabled);

    public abstract void StepLine();

    public abstract int SetNextStatement(int ilOffset, bool checkOnly);

    public ISource<Unit> AfterContinueCalled => myAfterContinueCalled;

    /// <summary>The engine calls it after it told the debuggee to continue.</summary>
    protected void OnContinued()
    {
      BeforeTargetStart?.Invoke(this, EventArgs.Empty);
      IncrementDebuggeeTimestamp();
      myAfterContinueCalled.Fire(Unit.Instance);
    }

    /// <summary>True while an evaluation runs code in the debuggee; its stops are not the user's.</summary>
    public bool IsEvaluating { get; set; }

    /// <summary>True when an evaluation must stop at breakpoints it hits.</summary>
    public bool NeedStopOnBreakpoint { get; set; }

    /// <summary>Fires when an evaluation stopped at a breakpoint.</summary>
    public ISignal<Unit> OnBreakOnEvaluation { get; } = new Signal<Unit>();

    public bool HasExited { get; private set; }

    public event EventHandler<ModuleLoadedEventArgs> ModuleLoaded;

    public void RaiseModuleLoaded(ModuleLoadedEventArgs args) => ModuleLoaded?.Invoke(this, args);

    /// <summary>A message for the user, such as symbols that could not be had.</summary>
    public event EventHandler<NotificationEventArgs> TargetNotificationSent;

    public void RaiseTargetNotificationSent(string message, NotificationType type) =>
      TargetNotificationSent?.Invoke(this, new NotificationEventArgs(message, type));

    /// <summary>The debuggee stopped or exited.</summary>
    public event EventHandler<TargetEventArgs> TargetEvent;

    public void OnTargetEvent(TargetEventArgs args)
    {
      if (args.Type == TargetEventType.TargetExited)
        HasExited = true;
      TargetEvent?.Invoke(this, args);
      (args.Type switch
      {
        TargetEventType.TargetHitBreakpoint => TargetHitBreakpoint,
        TargetEventType.TargetExited => TargetExited,
        TargetEventType.ExceptionThrown or TargetEventType.UnhandledException => TargetExceptionThrown,
        _ => TargetStopped
      })?.Invoke(this, args);
    }

    public bool AttachedToProcess => DebugKind == DebugKind.Attach;

    public event EventHandler<EventArgs> TargetReady;
    public event EventHandler<TargetEventArgs> TargetStopped;
    public event EventHandler<TargetEventArgs> TargetHitBreakpoint;
    public event EventHandler<TargetEventArgs> TargetExceptionThrown;
    public event EventHandler<TargetEventArgs> TargetExited;
    public event EventHandler<EventArgs> BeforeTargetStart;

    /// <summary>The engine calls it once the debuggee process exists and runs.</summary>
    public void OnStarted() => TargetReady?.Invoke(this, EventArgs.Empty);

    /// <summary>A line of the debugger's own output (isStdErr, text).</summary>
    public event Action<bool, string> DebuggerOutput;

    public void OnDebuggerOutput(bool isStdErr, string text) => DebuggerOutput?.Invoke(isStdErr, text);

    /// <summary>The debuggee's debug output (level, category, message).</summary>
    public event Action<int, string, string> TargetDebug;

    public void OnTargetDebug(int level, string category, string message) => TargetDebug?.Invoke(level, category, message);

    public virtual bool HandleException(Exception exception)
    {
      Logger.Error(exception);
      return true;
    }

    /// <summary>Starts the debuggee under the engine.</summary>
    public void Run(DebuggerStartInfo startInfo) => OnRun(startInfo);

    /// <summary>Attaches the engine to a running debuggee.</summary>
    public void AttachToProcess(ProcessInfo processInfo) => OnAttachToProcess(processInfo);

    protected virtual void OnRun(DebuggerStartInfo startInfo) => throw new NotSupportedException($"{GetType().Name} does not start programs");

    protected virtual void OnAttachToProcess(ProcessInfo processInfo) => throw new NotSupportedException($"{GetType().Name} does not attach to processes");

    /// <summary>Opens a dump of the debuggee instead of a live process.</summary>
    public virtual void OnDebugDump(DebugDumpStartInfo startInfo) => throw new NotSupportedException($"{GetType().Name} does not open dumps");

    public ProcessInfo GetProcessInfo() => new ProcessInfo(ProcessId, ProcessName);

    /// <summary>The debuggee process id; null before the process is known.</summary>
    public long? ProcessId { get; protected set; }

    public string ProcessName { get; protected set; }
  }
}
