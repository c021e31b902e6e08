namespace JetBrains.Debugger.BrowserHub.Model.BrowserHubModelToDebuggerWorker;

/// <summary>A runtime's attach state as the hub and the debugger worker share it; it travels by member order.</summary>
public enum RdMonoRuntimeState
{
    Initializing,
    ReadyToAttach,
    DebuggerAttached
}
