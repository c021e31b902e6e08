using System;
using System.Threading.Tasks;
using ChromeProtocol.Domains;
using ChromeProtocol.Runtime.Messaging;
using ChromeProtocol.Runtime.Messaging.Clients;

namespace JetBrains.Debugger.BrowserHub.Chromium;

/// <summary>
/// Opens the DevTools connections: one to the browser, with target discovery on so pages coming and
/// going are announced, and one session per attached page, with its page and debugger events on.
/// </summary>
public class ChromiumClientFactory
{
    public async Task<IProtocolClient> CreateBrowserClientAsync(Uri endpoint)
    {
        var client = await WebSocketProtocolClient.ConnectAsync(endpoint).ConfigureAwait(false);
        await client.SendCommandAsync(Target.SetDiscoverTargets(true)).ConfigureAwait(false);
        return client;
    }

    public async Task<IScopedProtocolClient> CreatePageClientAsync(IProtocolClient browserClient, string pageId)
    {
        var attached = await browserClient.SendCommandAsync(Target.AttachToTarget(new Target.TargetIDType(pageId), flatten: true)).ConfigureAwait(false);
        var client = new SessionProtocolClient((WebSocketProtocolClient)browserClient, attached.SessionId.Value);
        await client.SendCommandAsync(Page.Enable()).ConfigureAwait(false);
        await client.SendCommandAsync(ChromeProtocol.Domains.Debugger.Enable()).ConfigureAwait(false);
        return client;
    }
}
