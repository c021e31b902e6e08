/*
 * Holds one Mono runtime's identity as a runtime id plus generation, the factory for its JS
 * commands and an observable state, and mirrors itself as an RdMonoRuntime through RdMirrorHolder.
 */
using System;
using JetBrains.Collections.Viewable;
using JetBrains.Debugger.BrowserHub.Js;
using JetBrains.Debugger.BrowserHub.Model.BrowserHubModelToDebuggerWorker;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Rd.Base;

namespace JetBrains.Debugger.BrowserHub.State;

public partial class MonoRuntime : RdMirrorHolder<RdMonoRuntime>
{
    private readonly Lifetime myLifetime;

    public int RuntimeId { get; }
    public int Generation { get; }

    public IRuntimeJsCommandFactory JsCommandFactory { get; }
    public IViewableProperty<MonoRuntimeState> State { get; } = new ViewableProperty<MonoRuntimeState>();

    /// <summary>
    /// These public delegate fields stay null until a subscriber assigns one, so callers must check
    /// before invoking.
    /// </summary>
    public Action<byte[]> OnRuntimeEvent;
    public Action<int> OnDestroy;

    public MonoRuntime(
        int runtimeId,
        int generation,
        IRuntimeJsCommandFactory jsCommandFactory,
        Lifetime lifetime)
    {
        myLifetime = lifetime;
        RuntimeId = runtimeId;
        Generation = generation;
        JsCommandFactory = jsCommandFactory;
    }
}
