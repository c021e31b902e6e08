/*
 * Defines state objects that each mirror themselves as an Rd model. They cover a page's id and
 * observable URL, title and icon; a runtime's id-and-generation pair with value equality; and a
 * connected page's lists of available and connected runtimes. RdMirrorHolder runs the subclass's
 * CreateRd on InitializeRdAsync and stores the result in Rd. The static CreateAsync factories
 * await that step before handing an object out.
 */
using System;
using System.Threading.Tasks;
using JetBrains.Collections.Viewable;
using JetBrains.Debugger.BrowserHub.Model.BrowserHubModelToDebuggerWorker;
using JetBrains.Debugger.BrowserHub.Model.BrowserHubToFrontendModel;
using JetBrains.Lifetimes;

namespace JetBrains.Debugger.BrowserHub.State;

public class PageInfo : RdMirrorHolder<RdPageInfo>
{
    private readonly Lifetime myLifetime;

    public string PageId { get; }
    public IViewableProperty<string> Url { get; } = new ViewableProperty<string>();
    public IViewableProperty<string> Title { get; } = new ViewableProperty<string>();
    public IViewableProperty<string> IconUrl { get; } = new ViewableProperty<string>();

    /// <summary>
    /// Private, so outside code gets instances only through CreateAsync, which fills Rd before
    /// returning.
    /// </summary>
    private PageInfo(string pageId, Lifetime lifetime)
    {
        myLifetime = lifetime;
        PageId = pageId;
    }

    public static async Task<PageInfo> CreateAsync(string pageId, Lifetime lifetime)
    {
        var pageInfo = new PageInfo(pageId, lifetime);
        await pageInfo.InitializeRdAsync().ConfigureAwait(false);
        return pageInfo;
    }

    /// <summary>
    /// Advising each property under the page lifetime copies its values into the matching Rd
    /// property, so later changes made on this object keep reaching the Rd model until the lifetime
    /// ends.
    /// </summary>
    protected override Task<RdPageInfo> CreateRd()
    {
        var rd = new RdPageInfo(PageId);
        Url.Advise(myLifetime, title => rd.Url.Set(title));
        Title.Advise(myLifetime, title => rd.Title.Set(title));
        IconUrl.Advise(myLifetime, title => rd.IconUrl.Set(title));

        return Task.FromResult(rd);
    }
}

public class MonoRuntimeInfo : RdMirrorHolder<RdMonoRuntimeInfo>
{
    public int RuntimeId { get; }
    public int Generation { get; }

    /// <summary>
    /// This public constructor leaves Rd unset, whereas CreateAsync also builds the Rd mirror.
    /// </summary>
    public MonoRuntimeInfo(int runtimeId, int generation)
    {
        RuntimeId = runtimeId;
        Generation = generation;
    }

    public static async Task<MonoRuntimeInfo> CreateAsync(int runtimeId, int generation = 0)
    {
        var runtimeInfo = new MonoRuntimeInfo(runtimeId, generation);
        await runtimeInfo.InitializeRdAsync().ConfigureAwait(false);
        return runtimeInfo;
    }

    protected override Task<RdMonoRuntimeInfo> CreateRd()
    {
        return Task.FromResult(new RdMonoRuntimeInfo(RuntimeId, Generation));
    }

    /// <summary>
    /// Equality and hash use only RuntimeId and Generation, so (3, 0) and (3, 1) differ, while two
    /// separately created (3, 0) objects are equal and hash alike.
    /// </summary>
    protected bool Equals(MonoRuntimeInfo other)
    {
        return RuntimeId == other.RuntimeId && Generation == other.Generation;
    }

    public override bool Equals(object obj)
    {
        if (obj is null) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != GetType()) return false;
        return Equals((MonoRuntimeInfo)obj);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(RuntimeId, Generation);
    }

    public override string ToString()
    {
        return $"{nameof(RuntimeId)}: {RuntimeId}, {nameof(Generation)}: {Generation}";
    }
}

public abstract partial class ConnectedPage : RdMirrorHolder<RdConnectedPage>
{
    private readonly Lifetime myLifetime;
    public Action OnRefresh;
    public Action<string> OnNavigate;
    public Action<int> OnDestroy;

    public string PageId { get; }
    public IViewableList<MonoRuntimeInfo> AvailableMonoRuntimes { get; } = new ViewableList<MonoRuntimeInfo>();
    public IViewableList<MonoRuntime> ConnectedMonoRuntimes { get; } = new ViewableList<MonoRuntime>();

    public ConnectedPage(string pageId, Lifetime lifetime)
    {
        myLifetime = lifetime;
        PageId = pageId;
    }
}

public abstract class RdMirrorHolder<TRdModel>
{
    protected abstract Task<TRdModel> CreateRd();

    public TRdModel Rd { get; private set; }

    /// <summary>
    /// Rd keeps its default value until this completes; ConfigureAwait(false) lets the continuation
    /// run without the captured context.
    /// </summary>
    protected async Task InitializeRdAsync()
    {
        Rd = await CreateRd().ConfigureAwait(false);
    }
}
