using System.Threading.Tasks;
using JetBrains.Debugger.BrowserHub.Js;
using Mono.Debugging.Soft.Packets;

namespace JetBrains.Debugger.BrowserHub.Messaging;

/// <summary>Carries debugger commands to a runtime in the page and tells it of the debugger's state.</summary>
public interface IWasmMonoMessenger
{
    Task<ReplyPacket> SendToMonoAsync(CommandPacket packet);

    Task NotifyMonoAsync(WasmMonoNotification notification);
}
