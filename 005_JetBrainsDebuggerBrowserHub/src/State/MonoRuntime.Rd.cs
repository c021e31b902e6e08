using System.Threading.Tasks;
using JetBrains.Collections.Viewable;
using JetBrains.Debugger.BrowserHub.Model.BrowserHubModelToDebuggerWorker;

namespace JetBrains.Debugger.BrowserHub.State;

public partial class MonoRuntime
{
    /// <summary>
    /// The state is shared both ways: the hub's changes reach the worker's model, and the worker's
    /// (it says when it is ready to attach) come back to State.
    /// </summary>
    protected override Task<RdMonoRuntime> CreateRd()
    {
        var rd = new RdMonoRuntime(RuntimeId, Generation);
        State.Advise(myLifetime, state => rd.State.Value = (RdMonoRuntimeState)state);
        rd.State.Advise(myLifetime, state => State.Value = (MonoRuntimeState)state);
        return Task.FromResult(rd);
    }
}
