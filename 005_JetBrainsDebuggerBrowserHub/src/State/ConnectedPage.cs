using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ChromeProtocol.Runtime.Messaging;
using JetBrains.Debugger.BrowserHub.Extensions;
using JetBrains.Debugger.BrowserHub.Model.BrowserHubToFrontendModel;
using Newtonsoft.Json.Linq;
using static ChromeProtocol.Domains.Runtime;

namespace JetBrains.Debugger.BrowserHub.State;

public abstract partial class ConnectedPage
{
    /// <summary>
    /// Lists the page's dedicated runtimes: the ids for which getDotnetRuntime gives a ready runtime.
    /// </summary>
    private const string DedicatedRuntimeIdsExpression =
        "(() => { const ids = []; if (typeof getDotnetRuntime === 'function') for (let id = 0; getDotnetRuntime(id); id++) " +
        "if (getDotnetRuntime(id).INTERNAL?.mono_wasm_runtime_is_ready) ids.push(String(id)); return ids; })()";

    /// <summary>
    /// The runtimes are mirrored into the frontend's page model (connected ones by id), and the
    /// page's refresh, navigate and destroy handlers start out as the model's signals.
    /// </summary>
    protected override Task<RdConnectedPage> CreateRd()
    {
        var rd = new RdConnectedPage(PageId);
        AvailableMonoRuntimes.MirrorTo(myLifetime, rd.AvailableMonoRuntimes, runtime => runtime.Rd);
        ConnectedMonoRuntimes.MirrorTo(myLifetime, rd.ConnectedMonoRuntimes, runtime => runtime.RuntimeId);
        OnRefresh = rd.OnRefresh;
        OnNavigate = rd.OnNavigate;
        OnDestroy = rd.OnDestroy;
        return Task.FromResult(rd);
    }

    protected static async Task<IReadOnlyCollection<MonoRuntimeInfo>> GetRuntimesIdsAsync(IScopedProtocolClient pageClient)
    {
        var result = await pageClient.SendCommandAsync(Evaluate(DedicatedRuntimeIdsExpression, returnByValue: true)).ConfigureAwait(false);
        if (result.ExceptionDetails != null || result.Result.Value is not JArray ids)
            return Array.Empty<MonoRuntimeInfo>();
        return await Task.WhenAll(ids.Select(id => MonoRuntimeInfo.CreateAsync(int.Parse(id.Value<string>()!)))).ConfigureAwait(false);
    }
}
