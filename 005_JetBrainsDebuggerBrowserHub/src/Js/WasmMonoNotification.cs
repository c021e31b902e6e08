namespace JetBrains.Debugger.BrowserHub.Js;

/// <summary>What the hub tells a runtime about the debugger.</summary>
public enum WasmMonoNotification
{
    DebuggerAttachRequested
}
