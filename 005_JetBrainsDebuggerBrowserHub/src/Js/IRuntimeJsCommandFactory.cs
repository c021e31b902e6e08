using Mono.Debugging.Soft.Packets.Commands;

namespace JetBrains.Debugger.BrowserHub.Js
{
  /// <summary>Builds the JavaScript expressions that reach one runtime's debugger agent in the page.</summary>
  public interface IRuntimeJsCommandFactory
  {
    string GetDebuggerAgentBufferReceived();

    string SetDebuggerAttached();

    string SendDebuggerAgentCommand(uint id, CommandSet commandSet, byte command, string commandParameters);
  }
}
