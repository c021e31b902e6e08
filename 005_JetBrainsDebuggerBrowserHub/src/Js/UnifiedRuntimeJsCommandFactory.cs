/*
 * Builds the same debugger-hook expressions as the per-runtime factory, but every call goes to one
 * global MONO object instead of looking a runtime up by id. Methods without arguments return fixed
 * strings, and the rest only interpolate their arguments into the call text.
 */
using Mono.Debugging.Soft.Packets.Commands;
using Newtonsoft.Json.Linq;

namespace JetBrains.Debugger.BrowserHub.Js
{
  internal sealed class UnifiedRuntimeJsCommandFactory : IRuntimeJsCommandFactory
  {
    /// <summary>
    /// Public constant with value -1. This class never reads it, so any meaning it carries comes
    /// from code that compares runtime ids against it.
    /// </summary>
    public static readonly int UnifiedRuntimeId = -1;
    public string GetDebuggerAgentBufferReceived() =>
      "MONO.mono_wasm_get_dbg_command_info()";

    public string IsRuntimeReady() =>
      "MONO.mono_wasm_runtime_is_ready";

    public string SetDebuggerAttached() =>
      "MONO.mono_wasm_debugger_attached()";

    /// <summary>
    /// Same argument layout as the per-runtime version: the command set is cast to byte and the
    /// parameters are single-quoted as passed.
    /// </summary>
    public string SendDebuggerAgentCommand(uint id, CommandSet commandSet, byte command, string commandParameters) =>
      $"MONO.mono_wasm_send_dbg_command ({id}, {(byte)commandSet}, {command},'{commandParameters}')";

    public string Resume() =>
      "MONO.mono_wasm_debugger_resume ()";

    public string DetachDebugger() =>
      "MONO.mono_wasm_detach_debugger()";

    public string ReleaseObject(string objectId) =>
      $"MONO.mono_wasm_release_object('{objectId}')";

    public string GetWasmFunctionIds() =>
      "MONO.mono_wasm_get_func_id_to_name_mappings()";

    public string SendDebuggerAgentCommandWithParms(int id, int commandSet, int command, string commandParameters, int len, int type, string parm) =>
      $"MONO.mono_wasm_send_dbg_command_with_parms ({id}, {commandSet}, {command},'{commandParameters}', {len}, {type}, '{parm}')";

    public string CallFunctionOn(JToken args) =>
      $"MONO.mono_wasm_call_function_on ({args})";

    /// <summary>
    /// A null args falls back to the text { }, so the call always gets a second argument.
    /// </summary>
    public string GetDetails(int objectId, JToken args = null) =>
      $"MONO.mono_wasm_get_details ({objectId}, {args ?? "{ }"})";
  }
}
