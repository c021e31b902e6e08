/*
 * Relays Mono debugger commands to a WebAssembly runtime in a browser page by evaluating
 * JavaScript through the page's Runtime domain. The injected factory builds a script from a
 * command's id, command set, command and base64 arguments, and the evaluated string becomes the
 * reply payload. Notifications are sent as factory-built scripts too, and only the attach request
 * is handled.
 */
using System;
using System.Threading.Tasks;
using ChromeProtocol.Runtime.Messaging;
using JetBrains.Debugger.BrowserHub.Js;
using JetBrains.Debugger.BrowserHub.Messaging;
using Mono.Debugging.Soft.Packets;
using Newtonsoft.Json.Linq;
using static ChromeProtocol.Domains.Runtime;
using CommandSet = Mono.Debugging.Soft.Packets.Commands.CommandSet;

namespace JetBrains.Debugger.BrowserHub.Chromium;

public class ChromiumMonoMessenger : IWasmMonoMessenger
{
    private const ushort ErrorReplyCode   = 1002;
    private const ushort NoErrorReplyCode = 0;

    private IRuntimeJsCommandFactory jsCommandFactory;
    private IScopedProtocolClient    pageClient;

    public ChromiumMonoMessenger(IRuntimeJsCommandFactory jsCommandFactory, IScopedProtocolClient pageClient)
    {
        this.jsCommandFactory = jsCommandFactory;
        this.pageClient = pageClient;
    }

    public async Task<ReplyPacket> SendToMonoAsync(CommandPacket packet)
    {
        var invoke        = jsCommandFactory.SendDebuggerAgentCommand(packet.Id, packet.CommandSet, packet.Command, packet.Arguments.Base64);
        // returnByValue makes the result arrive as a JSON value rather than a remote object
        // reference, so "value" can be read directly.
        var invokeResult  = await pageClient.SendCommandAsync(Evaluate(invoke, returnByValue: true)).ConfigureAwait(false);
        // A missing result value gives an empty payload.
        var payload       = invokeResult.Result.Value?["value"]?.Value<string>() ?? string.Empty;
        // A result subtype of "error" maps to reply code 1002, anything else to 0; the reply
        // reuses the packet id to match its command.
        var payloadError  = invokeResult.Result.Subtype == "error" ? ErrorReplyCode : NoErrorReplyCode;

        return new ReplyPacket(packet.Id, payloadError, new PackedPayload(payload));
    }

    public async Task NotifyMonoAsync(WasmMonoNotification notification)
    {
        switch (notification)
        {
            case WasmMonoNotification.DebuggerAttachRequested:
                var commandText = jsCommandFactory.SetDebuggerAttached();
                await pageClient.SendCommandAsync(Evaluate(commandText, returnByValue: true)).ConfigureAwait(false);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(notification), notification, null);
        }
    }
}
