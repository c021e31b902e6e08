using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Debugger.Common;
using Debugger.Common.ManagedSymbols;
using JetBrains.Lifetimes;
using JetBrains.Util;
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Events;
using Mono.Debugging.ModuleSymbols.External;
using Mono.Debugging.Tools;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Soft.TypeLoadHelp;
using Mono.Debugging.Soft.Breakpoints;
using Mono.Debugging.Soft.RuntimeEvents;
using Mono.Debugging.Soft.SoftDebuggerAppDomainsInfo;
using Mono.Debugging.Soft.Steppers;
using Mono.Debugging.Client.CallStacks;
using Debugger.Common.ManagedSymbols;

namespace Mono.Debugging.Soft
{
  /// <summary>
  /// One debugging session of a Mono runtime through its soft debugger agent. The session's components
  /// reach the runtime through <see cref="VirtualMachine"/>.
  /// </summary>
  public class SoftDebuggerSession : DebuggerSession<Value>
  {
    public SoftDebuggerSession(Lifetime lifetime, ILogger logger, DebuggerSessionOptions options)
      : base(lifetime, logger, options)
    {
    }

    /// <summary>Null until <see cref="Connect"/>; the runtime stays suspended at its start event until resumed.</summary>
    public VirtualMachine VirtualMachine { get; private set; }

    /// <summary>Asks the runtime for the type loads that break events need; null until <see cref="Connect"/>.</summary>
    public SoftDebuggerTypeLoadManager TypeLoadManager { get; private set; }

    public bool AllTypeLoadEventsEnabled => TypeLoadManager.AllTypeLoadEventsEnabled;

    public void EnableAllTypeLoadEvents() => TypeLoadManager.EnableAllTypeLoadEvents();

    [Injected] public IThreadsManager<ThreadMirror> ThreadsManager { get; set; }

    [Injected] public IMetadataStorage<ModuleMirror> MetadataStorage { get; set; }

    [Injected] public IDebugDataProvider DebugDataProvider { get; set; }

    /// <summary>The core's domains manager as this engine's, with the runtime's mirrors.</summary>
    public new SoftDebuggerAppDomainsManager AppDomainsManager => (SoftDebuggerAppDomainsManager) base.AppDomainsManager;

    [Injected] public SoftDebuggerBreakpointsManager BreakpointsManager { get; set; }

    [Injected] public SoftRuntimeEventsManager SoftRuntimeEventsManager { get; set; }

    [Injected] public SoftAssemblyEventsProcessor AssemblyEventsProcessor { get; set; }

    [Injected] public SoftStepper Stepper { get; set; }

    /// <summary>Stops on exceptions that nothing catches; null until <see cref="Connect"/>.</summary>
    public ExceptionEventRequest UnhandledExceptionRequest { get; private set; }

    /// <summary>The exception each stopped thread (by its debugger id) stopped on.</summary>
    public Dictionary<long, ObjectMirror> ActiveExceptionsByThread { get; } = new Dictionary<long, ObjectMirror>();

    /// <summary>The IL offset the last set-next-statement moved to, until the next break event reads it.</summary>
    public int? LastSetNextStatementIlOffset { get; set; }

    private StepEventRequest myStepRequest;

    /// <summary>Lets the thread run until the runtime ends a step of the given depth and size.</summary>
    public void Step(StepDepth depth, StepSize size, ThreadMirror thread)
    {
      DisableStepRequestIfNeeded();
      myStepRequest = VirtualMachine.CreateStepRequest(thread);
      myStepRequest.Depth = depth;
      myStepRequest.Size = size;
      myStepRequest.Enable();
      ThreadsManager.ContinueWithTimeStamp();
    }

    /// <summary>Ends the pending step, if any, and hands it back.</summary>
    public StepEventRequest DisableStepRequestIfNeeded()
    {
      var request = myStepRequest;
      myStepRequest = null;
      request?.Disable();
      return request;
    }

    /// <summary>Whether the top frame's source file is found on this machine.</summary>
    public bool CheckCurrentLocationExists(ICallStack callStack) =>
      callStack.TopFrame is Mono.Debugging.Backend.CallStacks.IStackFrame<StackFrame> top && System.IO.File.Exists(top.Frame.FileName);

    /// <summary>The module symbols' sequence point at the frame's IL offset; null when the symbols have none.</summary>
    public IManagedSequencePoint GetManagedSequencePoint(StackFrame frame, SoftDebuggerModuleInfo moduleInfo) =>
      moduleInfo.Symbols.GetMethod((uint) frame.Method.MetadataToken, (SymbolsSourceType) 65)?.SequencePoints
        .Where(point => point.Offset <= frame.ILOffset).OrderBy(point => point.Offset).LastOrDefault();

    public bool IsUserAssembly(AssemblyMirror assembly) => AssemblyFilters == null || AssemblyFilters.Contains(assembly);

    /// <summary>Stops on exceptions that code catches; off until a catchpoint asks for it. Null until <see cref="Connect"/>.</summary>
    public ExceptionEventRequest HandledExceptionRequest { get; private set; }

    /// <summary>The names of the user's assemblies when only their code counts as the user's; null when all code does.</summary>
    public ICollection<string> UserAssemblyNames { get; set; }

    /// <summary>The loaded assemblies of <see cref="UserAssemblyNames"/>; null while there are none.</summary>
    public List<AssemblyMirror> AssemblyFilters { get; private set; }

    /// <summary>Adds a user assembly to <see cref="AssemblyFilters"/>; false for any other.</summary>
    public bool UpdateAssemblyFilters(AssemblyMirror assembly)
    {
      if (UserAssemblyNames == null || !UserAssemblyNames.Contains(assembly.GetName().Name))
        return false;
      (AssemblyFilters ??= new List<AssemblyMirror>()).Add(assembly);
      return true;
    }

    /// <summary>Whether the runtime is trusted to read Windows PDBs (an experimental support of Mono's).</summary>
    public bool ExperimentalFullPdbSupport { get; set; }

    public bool IsExperimentalFullPdbSupportEnabled() => ExperimentalFullPdbSupport;

    public event EventHandler<ModuleLoadedEventArgs> ModuleUnloaded;

    public void RaiseModuleUnloaded(ModuleLoadedEventArgs args) => ModuleUnloaded?.Invoke(this, args);

    public event EventHandler<NotificationEventArgs> TargetNotificationSent;

    public void RaiseTargetNotificationSent(NotificationEventArgs args) => TargetNotificationSent?.Invoke(this, args);

    /// <summary>Symbols are read from the files next to the assemblies the runtime reports.</summary>
    public override DebugSymbolsKind SymbolsKind => DebugSymbolsKind.Local;

    public override bool IsMono => true;

    public override IThread ActiveThread => ThreadsManager.ActiveThread;

    public override IEnumerable<IThread> GetThreads() => ThreadsManager.Threads;

    /// <summary>The soft debugger's protocol has no custom notifications to switch.</summary>
    public override void SetEnableCustomNotification(bool enabled)
    {
    }

    /// <summary>Steps the active thread over one source line and lets the runtime run to it.</summary>
    public override void StepLine() => Step(StepDepth.Over, StepSize.Line, ThreadsManager.ActiveThread.Thread);

    /// <summary>Moves the active thread's top frame to the code location nearest the IL offset.</summary>
    public override int SetNextStatement(int ilOffset, bool checkOnly)
    {
      var thread = ThreadsManager.ActiveThread.Thread;
      var location = thread.GetFramesDirectly()[0].Method.LocationAtILOffset(ilOffset);
      if (!checkOnly)
        thread.SetIPDirectly(location);
      return location.ILOffset;
    }

    /// <summary>
    /// Connects to a runtime started with --debugger-agent=transport=dt_socket,server=y at the end point;
    /// the connection is dropped when the session's lifetime ends.
    /// </summary>
    public void Connect(IPEndPoint endPoint)
    {
      // The library's Connect goes through a delegate's BeginInvoke, which .NET doesn't run: its socket path is called directly.
      var socket = new Socket(endPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
      VirtualMachine = VirtualMachineManager.ConnectInternal(socket, null, endPoint, null);
      TypeLoadManager = new SoftDebuggerTypeLoadManager(VirtualMachine);
      HandledExceptionRequest = VirtualMachine.CreateExceptionRequest(null, true, false);
      UnhandledExceptionRequest = VirtualMachine.CreateExceptionRequest(null, false, true);
      Logger.Info($"Connected to {VirtualMachine.Version.VMVersion}, protocol {VirtualMachine.Version.MajorVersion}.{VirtualMachine.Version.MinorVersion}");
      Lifetime.OnTermination(() =>
      {
        if (!HasExited) VirtualMachine.Detach();
      });
    }

    /// <summary>
    /// Hands the runtime's events to the session's components from now on: the loads, domains and threads they follow, and
    /// the exceptions that nothing catches.
    /// </summary>
    public void RunEventsProcessing()
    {
      VirtualMachine.EnableEvents(EventType.AssemblyLoad, EventType.AssemblyUnload, EventType.AppDomainCreate, EventType.AppDomainUnload,
        EventType.ThreadStart, EventType.ThreadDeath);
      UnhandledExceptionRequest.Enable();
      SoftRuntimeEventsManager.RegisterEventsProcessing();
    }

    public void Resume()
    {
      VirtualMachine.Resume();
      OnContinued();
    }
  }
}
