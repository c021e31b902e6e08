using System;
using JetBrains.Collections.Viewable;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Events;
using Mono.Debugging.Win32.Breakpoints;
using Mono.Debugging.Win32.Enc;
using Mono.Debugging.Win32.RuntimeEventProcessing;
using Mono.Debugging.Win32.Steppers;
using Mono.Debugging.Win32.Steppers.Impl;
using Mono.Debugging.Win32.Threads;

namespace Mono.Debugging.Win32
{
  /// <summary>The session's side of the runtime's events: the components that handle them and what they report.</summary>
  public abstract partial class CorDebuggerSession
  {
    [Injected]
    public CorStepper Stepper { get; set; }

    /// <summary>The hub the runtime's debug events go through.</summary>
    [Injected]
    public CorRuntimeEventProcessor EventProcessor { get; set; }

    [Injected]
    public CorBreakpointsManager BreakpointsManager { get; set; }

    /// <summary>Ends the session after an error the debugger cannot recover from: the debuggee is reported exited and must be terminated.</summary>
    public void TerminateOnUnrecoverableError(TargetExitedErrorReport report) =>
      EventProcessor.OnProcessExit(-1, report, isForceTerminationRequired: true);

    /// <summary>Where edited methods' active statements move once the runtime offers their remap.</summary>
    public ActiveStatementsRemappingManager ActiveStatementsRemappingManager { get; } = new ActiveStatementsRemappingManager();

    /// <summary>Applies the edits made before a module loaded once it does.</summary>
    public EncDeltaApplier EncDeltaApplier { get; } = new EncDeltaApplier();

    /// <summary>Fires with the thread an evaluation waits on, when the runtime notifies a cross-thread dependency.</summary>
    public ISignal<ICorThread> CrossThreadDependencyNotified { get; } = new Signal<ICorThread>();

    /// <summary>True while an evaluation runs from a break it hit: that break was already announced to the evaluation.</summary>
    public bool IsEvalOnBreak { get; set; }

    /// <summary>True once the debuggee's exit was seen: the runtime's debugging interface may then be shut down.</summary>
    public bool CanTerminateCorDebug { get; private set; }

    public void SetCanTerminateCorDebug() => CanTerminateCorDebug = true;

    public event EventHandler<ModuleLoadedEventArgs> ModuleUnloaded;

    public void RaiseModuleUnloaded(ModuleLoadedEventArgs args) => ModuleUnloaded?.Invoke(this, args);

    public event EventHandler<AppDomainNameChangedEventArgs> AppDomainNameChanged;

    public void RaiseAppDomainNameChanged(AppDomainNameChangedEventArgs args) => AppDomainNameChanged?.Invoke(this, args);

    /// <summary>The debuggee stopped: values, handles and threads read before belong to an older stop.</summary>
    public void ResetTimeStampHandlesAndThreads() => IncrementDebuggeeTimestamp();

    /// <summary>Steps the active thread out of its frame.</summary>
    public void StepOut()
    {
      var thread = ThreadsManager.ActiveThread.Thread;
      Stepper.StepOut(CorStepContext.CreateStepContext(this, thread, Stepper.GetTempStepper(thread)));
    }
  }
}
