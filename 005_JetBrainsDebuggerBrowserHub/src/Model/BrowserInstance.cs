using System.Linq;
using System.Threading.Tasks;
using JetBrains.Collections.Viewable;
using JetBrains.Debugger.BrowserHub.Extensions;
using JetBrains.Debugger.BrowserHub.Model.BrowserHubToFrontendModel;
using JetBrains.Debugger.BrowserHub.State;
using JetBrains.Lifetimes;

namespace JetBrains.Debugger.BrowserHub.Model;

/// <summary>
/// A browser the hub is attached to: the pages it shows and the pages the hub is connected to. The
/// available pages are mirrored into the frontend's RdBrowserInstance for the browser's lifetime.
/// </summary>
public abstract class BrowserInstance : RdMirrorHolder<RdBrowserInstance>
{
    private readonly Lifetime myLifetime;

    public string BrowserId { get; }
    public IViewableList<PageInfo> AvailablePages { get; } = new ViewableList<PageInfo>();
    public IViewableList<ConnectedPage> ConnectedPages { get; } = new ViewableList<ConnectedPage>();

    protected BrowserInstance(string browserId, Lifetime lifetime)
    {
        BrowserId = browserId;
        myLifetime = lifetime;
    }

    protected override Task<RdBrowserInstance> CreateRd()
    {
        var rd = new RdBrowserInstance(BrowserId);
        AvailablePages.MirrorTo(myLifetime, rd.AvailablePages, page => page.Rd);
        return Task.FromResult(rd);
    }
}
