/*
 * Builds JavaScript expression strings that call debugger hooks on one particular .NET WebAssembly
 * runtime. Each expression looks the runtime up through getDotnetRuntime with the id stored at
 * construction, then calls into its INTERNAL object. Every method only formats text, so the caller
 * must evaluate the returned expression in the page.
 */
using Mono.Debugging.Soft.Packets.Commands;
using Newtonsoft.Json.Linq;

namespace JetBrains.Debugger.BrowserHub.Js
{
  internal sealed class DedicatedRuntimeJsCommandFactory : IRuntimeJsCommandFactory
  {
    /// <summary>
    /// The id is fixed for the factory's lifetime and is written as a plain number into every
    /// expression, so one factory always targets the same runtime.
    /// </summary>
    private readonly int _runtimeId;
    
    public DedicatedRuntimeJsCommandFactory(int runtimeId)
    {
      _runtimeId = runtimeId;
    }

    public string GetDebuggerAgentBufferReceived() =>
      $"getDotnetRuntime({_runtimeId}).INTERNAL.mono_wasm_get_dbg_command_info()";

    public string IsRuntimeReady() =>
      $"getDotnetRuntime({_runtimeId}).INTERNAL.mono_wasm_runtime_is_ready";

    public string SetDebuggerAttached() =>
      $"getDotnetRuntime({_runtimeId}).INTERNAL.mono_wasm_debugger_attached()";

    /// <summary>
    /// The command set is cast to byte so its numeric value, not the enum name, appears in the
    /// script, and the parameters are placed inside single quotes as given. For example, id 5, a
    /// set with value 1, command 2 and parameters p give "(5, 1, 2,'p')".
    /// </summary>
    public string SendDebuggerAgentCommand(uint id, CommandSet commandSet, byte command, string commandParameters) =>
      $"getDotnetRuntime({_runtimeId}).INTERNAL.mono_wasm_send_dbg_command ({id}, {(byte)commandSet}, {command},'{commandParameters}')";

    public string Resume() =>
      $"getDotnetRuntime({_runtimeId}).INTERNAL.mono_wasm_debugger_resume ()";

    public string DetachDebugger() =>
      $"getDotnetRuntime({_runtimeId}).INTERNAL.mono_wasm_detach_debugger()";

    public string ReleaseObject(string objectId) =>
      $"getDotnetRuntime({_runtimeId}).INTERNAL.mono_wasm_release_object('{objectId}')";

    public string GetWasmFunctionIds() =>
      $"getDotnetRuntime({_runtimeId}).INTERNAL.mono_wasm_get_func_id_to_name_mappings()";

    public string SendDebuggerAgentCommandWithParms(int id, int commandSet, int command, string commandParameters,
      int len, int type, string parm) =>
      $"getDotnetRuntime({_runtimeId}).INTERNAL.mono_wasm_send_dbg_command_with_parms ({id}, {commandSet}, {command},'{commandParameters}', {len}, {type}, '{parm}')";

    public string CallFunctionOn(JToken args) =>
      $"getDotnetRuntime({_runtimeId}).INTERNAL.mono_wasm_call_function_on ({args})";

    /// <summary>
    /// When args is null the text { } is inserted, so the call always receives a second argument. A
    /// non-null JToken is written through its ToString as JSON.
    /// </summary>
    public string GetDetails(int objectId, JToken args = null) =>
      $"getDotnetRuntime({_runtimeId}).INTERNAL.mono_wasm_get_details ({objectId}, {args ?? "{ }"})";
  }
}
