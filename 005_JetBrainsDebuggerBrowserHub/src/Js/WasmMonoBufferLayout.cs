namespace JetBrains.Debugger.BrowserHub.Js;

/// <summary>Where a paused runtime leaves its event: in a buffer read back by expression (Net7) or in the paused frame's scope (Net8).</summary>
public enum WasmMonoBufferLayout
{
    Net7,
    Net8,
    Latest = Net8
}
