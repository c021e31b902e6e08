using System;
using System.Collections.Generic;
using Debugger.Common.ManagedSymbols;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Lifetimes;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Events;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Client
{
  /// <summary>
  /// One debugging session of one process, as its components see it.
  /// </summary>
  public interface IDebuggerSession
  {
    Lifetime Lifetime { get; }

    /// <summary>The debugger thread's task queue, pumped between long steps such as execution prediction's compiles.</summary>
    Mono.Debugging.Threading.IQueuedTasks QueuedTasks { get; }

    /// <summary>Whether the session debugs native code beside managed code; sessions of one kind of code don't.</summary>
    bool IsMixedMode => false;

    DebuggerSessionOptions Options { get; }

    /// <summary>The session's evaluation options, the ones of <see cref="Options"/>.</summary>
    IEvaluationOptions EvaluationOptions { get; }

    DebugSymbolsKind SymbolsKind { get; }

    IBackendModulesManager BackendModulesManager { get; }

    ITypeUniverse TypeUniverse { get; }

    IAppDomainsManager AppDomainsManager { get; }

    Mono.Debugging.ModuleSymbols.External.IModulesExternalSymbolsProvider ModulesExternalSymbolsProvider { get; }

    Mono.Debugging.Tools.IOperationsController OperationsController { get; }

    /// <summary>Keeps the last immediate-window result.</summary>
    Mono.Debugging.Backend.EvaluateResultValueTracker.IEvaluateResultTracker ImmediateEvaluationResultTracker { get; }

    /// <summary>Holds the last immediate-window result that the tracker records.</summary>
    Mono.Debugging.Backend.EvaluateResultValueTracker.IEvaluateResultHolder ImmediateEvaluateResultHolder { get; }

    bool IsMono { get; }

    bool IsIl2Cpp { get; }

    bool TargetProcessCouldBeLocatedOnAnotherMachine { get; }

    /// <summary>Grows each time the debuggee runs, so values cached while it was stopped are known to be old.</summary>
    int DebuggeeTimestamp { get; }

    IThread ActiveThread { get; }

    ProcessInfo GetProcessInfo();

    /// <summary>The debuggee's runtime; null where the engine can't tell it.</summary>
    Debugee.DebugeeRuntime DebugeeRuntime { get; }

    IEnumerable<IThread> GetThreads();

    /// <summary>Fires after the debuggee was told to continue.</summary>
    ISource<Unit> AfterContinueCalled { get; }

    event EventHandler<ModuleLoadedEventArgs> ModuleLoaded;

    /// <summary>True when the session attached to a running process instead of starting it.</summary>
    bool AttachedToProcess { get; }

    /// <summary>The debuggee process was created or attached to and runs.</summary>
    event EventHandler<EventArgs> TargetReady;

    event EventHandler<TargetEventArgs> TargetStopped;

    event EventHandler<TargetEventArgs> TargetHitBreakpoint;

    event EventHandler<TargetEventArgs> TargetExceptionThrown;

    event EventHandler<TargetEventArgs> TargetExited;

    /// <summary>The debuggee is let run again after a stop.</summary>
    event EventHandler<EventArgs> BeforeTargetStart;

    void SetEnableCustomNotification(bool enabled);

    void StepLine();

    /// <summary>Moves the active thread to the IL offset; returns the offset it ended at.</summary>
    int SetNextStatement(int ilOffset, bool checkOnly);
  }
}
