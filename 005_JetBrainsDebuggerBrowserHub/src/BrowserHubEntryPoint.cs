using JetBrains.Debugger.BrowserHub.Chromium;
using JetBrains.Debugger.BrowserHub.Host;
using JetBrains.Debugger.BrowserHub.Model.BrowserHubToFrontendModel;
using JetBrains.Debugger.BrowserHub.State;
using JetBrains.Lifetimes;
using JetBrains.Rd.Tasks;

namespace JetBrains.Debugger.BrowserHub;

/// <summary>
/// Serves the frontend's model: AttachToChrome attaches to the browser that runs with the given
/// profile folder and adds it to the hub's state; StartWorkerServer starts a debugger worker host
/// and answers its port.
/// </summary>
public static class BrowserHubEntryPoint
{
    public static BrowserHubState Initialize(FrontendToBrowserHubModel model, Lifetime lifetime)
    {
        var state = new BrowserHubState();
        var clientFactory = new ChromiumClientFactory();
        var workerHostFactory = new DebuggerWorkerHostFactory(state, lifetime);

        model.AttachToChrome.SetAsync(async (_, request) =>
        {
            var browser = await ChromiumBrowserInstance.CreateAsync(Guid.NewGuid().ToString(), request.UserProfileFolder, clientFactory, lifetime).ConfigureAwait(false);
            state.ConnectedBrowsers.Add(browser);
            return browser.Rd;
        });
        model.StartWorkerServer.Set((_, _) => workerHostFactory.Create().Port);
        return state;
    }
}
