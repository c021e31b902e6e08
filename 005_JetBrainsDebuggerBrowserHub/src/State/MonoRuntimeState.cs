namespace JetBrains.Debugger.BrowserHub.State;

/// <summary>Where a connected runtime is in the attach sequence; the same members as the protocol's RdMonoRuntimeState.</summary>
public enum MonoRuntimeState
{
    Initializing,
    ReadyToAttach,
    DebuggerAttached
}
